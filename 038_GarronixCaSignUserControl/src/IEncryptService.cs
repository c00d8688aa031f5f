using Garronix.Ca.SignUserControl.Model;

namespace Garronix.Ca.SignUserControl
{
   /// <summary>
   /// Encrypt and Sign return null on failure. Decrypt returns null on failure, and VerifySign
   /// returns false.
   /// </summary>
   public  interface IEncryptService
    {
        /// <summary>
        ///  加密
        /// </summary>
        PublicKeyArgs Encrypt(string sourceData);
        /// <summary>
        /// 解密
        /// </summary>
        string Decrypt(string encData);
        /// <summary>
        /// 签名
        /// </summary>
        PublicKeyArgs Sign(string sourcedata);
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="signPublicKey">签名公钥</param>
        /// <param name="sourcedata">签名原字符串</param>
        /// <param name="signData">签名后的值</param>
        bool VerifySign(string signPublicKey, string sourcedata, string signData);
    }
}
