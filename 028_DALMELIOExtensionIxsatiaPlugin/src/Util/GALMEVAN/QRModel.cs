namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    /// <summary>
    /// 全国共享互认CA 二维码数据模型: the code the service issued and whether it was scanned.
    /// </summary>
    public class QRModel
    {
        /// <summary>
        /// QR码信息
        /// </summary>
        public PostReturn_QrCodeInfo QrCode { get; set; }

        /// <summary>
        /// 扫码状态
        /// </summary>
        public bool Status { get; set; }
    }
}
