using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// 手机移动证书: keeps the phone certificate services whose QR code was scanned (frmQRCodeEncrypt/1 register them).
    /// </summary>
    public static class CryptoHelper_Telphone
    {
        private static readonly List<SecurityService> services = new List<SecurityService>();

        /// <summary>
        /// 注册扫码成功的服务
        /// </summary>
        public static void RegistQRService(SecurityService service)
        {
            lock (services)
            {
                services.RemoveAll(s => s.GetUserId() == service.GetUserId());
                services.Add(service);
            }
        }

        /// <summary>
        /// 获取手机证书用户ID: asks for a scan (frmQRCodeEncrypt1) when no phone is registered yet; empty when none
        /// was scanned.
        /// </summary>
        public static string GetUserId()
        {
            if (services.Count == 0)
            {
                using (var form = new frmQRCodeEncrypt1())
                {
                    form.ShowDialog();
                    if (form.LastException != null) throw form.LastException;
                }
            }
            lock (services)
            {
                return services.Select(s => s.GetUserId()).FirstOrDefault(id => !string.IsNullOrEmpty(id)) ?? string.Empty;
            }
        }
    }
}
