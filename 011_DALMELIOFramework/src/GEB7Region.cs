namespace DALMELIO.Framework
{
    /// <summary>
    /// This is a plain holder for the activated region and industry selection, with no behaviour of
    /// its own.
    /// </summary>
    public class Geb7Region
    {
        /// <summary>
        /// 激活地区
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// 激活大行业
        /// </summary>
        public string Industry { get; set; }

        /// <summary>
        /// 激活子行业
        /// </summary>
        public string SubIndustry { get; set; }

        /// <summary>
        /// 激活工程专业
        /// </summary>
        public string Profession { get; set; }
    }
}
