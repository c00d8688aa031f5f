using System.ComponentModel;
namespace Garronix.Ca.SignUserControl
{
    /// <summary>
    /// ca厂商类型
    /// </summary>
    public enum CaTypeEnum
    {
        /// <summary>
        /// 陕西CA
        /// </summary>
        [Description("陕西CA")]
        SXCA = 0,
        /// <summary>
        /// 北京CA
        /// </summary>
        [Description("北京CA")]
        BJCA = 1,
    }
}
