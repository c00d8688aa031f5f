namespace DALMELIO.BidViewer
{
    /// <summary>
    /// 文件的后缀名称信息
    /// </summary>
    public class SuffixInfo
    {
        /// <summary>
        /// Holds the whole suffix list as lowercased text, as GetRegion builds it, not a single
        /// suffix.
        /// </summary>
        public string SuffixName { get; set; }  //后缀名称
        public string RegionName { get; set; }  //地区名称 
        public string BidType { get; set; }     //投标类型
        public string IsGovernmentProcurement { get; set; } //是否是政采 是、否

        public SuffixInfo()
        {

        }
    }
}
