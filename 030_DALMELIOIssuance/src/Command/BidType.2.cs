namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// The numbers start at 1, so default(BidType), which is 0, is not a named member.
    /// </summary>
    public enum BidType
    {
        /// <summary>
        /// 招标
        /// </summary>
        BidZB = 1,

        /// <summary>
        /// 定义
        /// </summary>
        BidDY = 2,

        /// <summary>
        /// 投标
        /// </summary>
        BidTB = 3,

        /// <summary>
        /// 审核
        /// </summary>
        BidKZJ = 4
    }
}
