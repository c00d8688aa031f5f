using System.Security.Principal;
using System.Security.Cryptography;


namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 投标方式（1:招标单位统一发布;2:招标代理单位论证,转投标人输入;3:投标人输入的招标项目;4:控制价分析）
    /// </summary>
    public enum BidType
    {
        /// <summary>
        /// 招标单位统一发布
        /// </summary>
        BidZB = 1,

        /// <summary>
        /// 招标代理单位论证
        /// </summary>
        BidDY = 2,

        /// <summary>
        /// 投标人输入的招标项目
        /// </summary>
        BidTB = 3,

        /// <summary>
        /// 控制价分析
        /// </summary>
        BidKZJ = 4
    }

}
