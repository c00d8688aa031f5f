namespace DALMELIO.Core.XSD
{
    /// <summary>
    /// XSD处理接口
    /// </summary>
    public interface IXSDHandler
    {
        /// <summary>
        /// 转换为模型
        /// </summary>
        string ConvertToModel(ref string msg);
    }
}
