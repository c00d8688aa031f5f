namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// 慧签APP 流程状态 (the phone certificate flows of SecurityService).
    /// </summary>
    public class StatusHelper
    {
        /// <summary>
        /// 二维码类型: sent to the service as its number.
        /// </summary>
        public enum QRCodeType
        {
            登录 = 1,
            签名 = 2,
            加密 = 3,
            解密 = 4,
            签名及加密 = 5
        }
    }
}
