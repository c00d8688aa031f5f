namespace DALMELIO.Datas
{
    /// <summary>
    /// Metadata for one file in a bid package; Chinese-named and English-named properties coexist
    /// as separate, independent fields with no link kept between them.
    /// </summary>
    public class 文件信息
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string 文件名称 { get; set; }
        /// <summary>
        /// 文件类型编码
        /// </summary>
        public string 文件类型 { get; set; }
        /// <summary>
        /// 附件类型
        /// </summary>
        public string 附件类型 { get; set; }
        /// <summary>
        /// 附件文件名
        /// </summary>
        public string 附件文件名 { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public string Xh { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string TBFileLx { get; set; }
        /// <summary>
        /// 电子标书后缀
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// 文件摘要值 Base64编码
        /// </summary>
        public string Ehash { get; set; }
        /// <summary>
        /// 文件签名值 Base64编码
        /// </summary>
        public string FileSignature { get; set; }
        /// <summary>
        /// 文件作者使用的证书中包含的公钥（pbSignatureKey标签内的值Base64编码）
        /// </summary>
        public string PbSignatureKey { get; set; }
        /// <summary>
        /// 所属目录
        /// </summary>
        public string FileCatalog { get; set; }
        /// <summary>
        /// 文件属于哪个标段
        /// </summary>
        public string TenderName { get; set; }
    }
}
