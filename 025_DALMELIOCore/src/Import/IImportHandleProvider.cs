/*
 * Factory contract whose single method returns an IImportHandler.
 */
namespace DALMELIO.Core.Import
{
    /// <summary>
    /// 导入处理接口
    /// </summary>
    public interface IImportHandleProvider
    {
        IImportHandler CreateHandler();
    }
}
