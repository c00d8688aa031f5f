using DALMELIO.Core.ViewModels;
namespace DALMELIO.Core.Import
{
    /// <summary>
    /// errMsg is passed by ref, so callers must assign it before calling Check.
    /// </summary>
    public interface IImportHandler
    {
        /// <summary>
        /// 导入文件
        /// </summary>
        /// <param name="src">源文件路径</param>
        /// <param name="dest">目标路径</param>
        /// <param name="model">模型</param>
        string Import(string src, string dest, DALMELIO.Core.ViewModels.DataModel model);

        /// <summary>
        /// 导入检查
        /// </summary>
        /// <param name="src">源文件路径</param>
        /// <param name="model">模型</param>
        /// <param name="errMsg">错误信息</param>
        bool Check(string src, DataModel model, ref string errMsg);
    }
}
