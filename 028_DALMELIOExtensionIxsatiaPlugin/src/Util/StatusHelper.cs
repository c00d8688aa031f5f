/*
 * Holds the QRCodeType enum, numbered 1 to 4, which HtmlRequstHelper imports through a using
 * static directive.
 */
using System.Windows.Forms;


namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public class StatusHelper
    {
        public StatusHelper()
        {
        }
        /// <summary>
        /// 二维码类型枚举
        /// </summary>
        public enum QRCodeType
        {
            登录 = 1,
            签名 = 2,
            加密 = 3,
            解密 = 4
        }
    }
}
