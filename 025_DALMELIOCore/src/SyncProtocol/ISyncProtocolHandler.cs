using System.Collections.Generic;

namespace DALMELIO.Core.SyncProtocol
{
    /// <summary>
    /// PreGetBidSections also sets IsMul_Bider_Section through ref, so callers must initialise it.
    /// </summary>
    public interface ISyncProtocolHandler
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        string Init(string zbfile);

        /// <summary>
        /// 获取标段列表
        /// </summary>
        List<BidSection> PreGetBidSections(ref bool IsMul_Bider_Section);
        /// <summary>
        /// 验证
        /// </summary>
        void Verify();
        /// <summary>
        /// 同步
        /// </summary>
        void SyncData();
    }
}
