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
        PREVIEW,
        // The names the HTML viewer (029) uses for the same states.
        Edit,
        /// <summary>
        /// Edit (3) is a different value from EDIT (1); code comparing states must use the same
        /// member.
        /// </summary>
        Viewer,
        Readonly
    }
}
