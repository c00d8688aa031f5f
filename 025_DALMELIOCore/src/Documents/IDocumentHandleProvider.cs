/*
 * Factory contract whose single method returns an IDocumentHandler.
 */
namespace DALMELIO.Core.Documents
{
    /// <summary>
    /// 文档处理接口
    /// </summary>
    public interface IDocumentHandleProvider
    {
        IDocumentHandler CreateHandler();
    }
}
