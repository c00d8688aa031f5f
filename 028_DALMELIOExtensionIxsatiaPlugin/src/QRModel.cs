using System;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// ETC服务QR Code数据模型模块
    /// 负责QR码与后台配交互
    /// </summary>
    public class QRModel
    {
        /// <summary>
        /// QR码信息
        /// </summary>
        public QrCodeInfo QrCode { get; set; }
        /// <summary>
        /// ETC服务状态
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// ETC服务
        /// </summary>
        public SecurityService Service { get; set; }

        /// <summary>
        /// 构造ETC QR数据模型
        /// </summary>
        /// <param name="service">ETC服务</param>
        public QRModel(SecurityService service) { Service = service; }
        /// <summary>
        /// 重置ETC服务状态
        /// 1.过期QR码
        /// 2.服务关闭信道状态
        /// </summary>
        public void Reset()
        {
            // Moving the expiry a minute into the past makes any expiry check treat the code as
            // already expired; a null code is skipped, so Reset also works before any code was
            // issued.
            if(QrCode != null) QrCode.ExpireTime = DateTime.Now.AddMinutes(-1);
            Status = false;
            // Service is set only by the constructor, so a null service passed there makes this
            // call throw after the code has already been expired.
            Service.Close(false);
        }

    }
}
