namespace DALMELIO.Core.Documents
{
    /// <summary>
    /// 文档展示状态：预览、编辑
    /// </summary>
    public enum ViewerState
    {
        /// <summary>
        /// 未知
        /// </summary>
        UNKOWN,
        /// <summary>
        /// 编辑
        /// </summary>
        EDIT,
        /// <summary>
        /// 预览
        /// </summary>
        PREVIEW
    }
}
