using DALMELIO.Framework;

namespace DALMELIO.Datas
{
    /// <summary>
    /// Base bid section record; 标段编号 and 标段名称 are required, capped at 50 and 500 characters, and
    /// change notification comes from NotifyModel.
    /// </summary>
    public class BaseBidInfo : NotifyModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string 序号 { get; set; }
        /// <summary>
        /// Guid
        /// </summary>
        public string GUID { get; set; }
        /// <summary>
        /// 标段编号
        /// </summary>
        [Required]
        [MaxLength(50)]
        public string 标段编号 { get; set; }

        /// <summary>
        /// 标段名称
        /// </summary>
        [Required]
        [MaxLength(500)]
        public string 标段名称 { get; set; }
    }
}
