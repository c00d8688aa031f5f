namespace DALMELIO.Core.Documents2
{
    /// <summary>
    /// 文档类型
    /// </summary>
    public enum DocType
    {
        //未知
        UNKOWN,
        /// <summary>
        ///   PDF
        /// </summary>
        PDF,
        /// <summary>
        ///    DOC
        /// </summary>
        DOC,
        /// <summary>
        ///   DOCX
        /// </summary>
        DOCX,
        /// <summary>
        ///    PDFSIGNATURE
        /// </summary>
        PDFSIGNATURE,
    }
}
