namespace DALMELIO.Core.Documents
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
        /// <summary>
        ///    HTML
        /// </summary>
        HTML,
        // The members below are the names the add-ins and programs use for their viewers and
        // document kinds.
        PDFX,
        Aspose,
        Text,
        MsWord,
        WpsOffice,
        HTML3,
        /// <summary>
        /// Html (12) is a different value from HTML (5), and likewise Pdf/PDF and Doc/DOC/doc. A
        /// case-insensitive Enum.Parse may match either member.
        /// </summary>
        Html,
        Pdf,
        Doc,
        doc,
        WORD,
        Unknown,
        Biao,
        BQ,
        Bidding,
        Tender,
        超大报表打印,
    }
}
