using System;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// 二维码信息: what ApplyQrCode returns.
    /// </summary>
    public class QrCodeInfo
    {
        /// <summary>
        /// 二维码内容
        /// </summary>
        public string QRCode { get; set; }

        /// <summary>
        /// 轮询间隔(毫秒)
        /// </summary>
        public int PollingInterval { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpireTime { get; set; }
    }
}
