/*
 * Holds a certificate, its serial value and the encrypted or signed output together.
 */
namespace Garronix.Ca.SignUserControl.Model
{
    /// <summary>
    /// 验签信息
    /// </summary>
    public class PublicKeyArgs
    {
        public string PublicKey;
        public string CaSerialNumber;
        public string EncryptOrSignData;
    }
}
