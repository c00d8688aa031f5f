namespace FenleLin
{
    /// <summary>
    /// SM2 operations on raw byte arrays. The verify methods return false for a failed check, so
    /// callers must test the result. hashValue is the SM3 digest to check, not the message itself.
    /// privateKeyDecrypt expects output of an SM2 public-key encryption made with the matching
    /// public key.
    /// </summary>
    public interface IAsymKeyOperateUtil
    {
        /// <summary>
        /// SM2验签(仅含证书时需调用接口进行验签)
        /// </summary>
        /// <param name="publicKey">验签公钥</param>
        /// <param name="hashValue">待验签的SM3杂凑值</param>
        /// <param name="signature">待验签的签名值数据</param>
        /// <returns>true：验签成功;false:验签失败</returns>
        bool publicKeyVerifySignature(byte[] publicKey, byte[] hashValue, byte[] signature);

        /// <summary>
        /// SM2验签(含证书需调用该接口进行验签)
        /// </summary>
        /// <param name="cert">签名方证书</param>
        /// <param name="hashValue">待验签的SM3杂凑值</param>
        /// <param name="signature">签名数据</param>
        /// <returns>ture:验签成功; false:验签失败</returns>
        bool certVerifySignature(byte[] cert, byte[] hashValue, byte[] signature);

        /// <summary>
        /// SM2加密(包含证书)
        /// </summary>
        /// <param name="cert">加密方证书</param>
        /// <param name="data">待加密的数据</param>
        /// <returns>SM2加密数据{@type byte[]}</returns>
        byte[] certEncrypt(byte[] cert, byte[] data);


        /// <summary>
        /// SM2公钥加密
        /// </summary>
        /// <param name="publicKey">公钥</param>
        /// <param name="data">待加密的数据</param>
        /// <returns>SM2加密数据{@type byte[]}</returns>
        byte[] publicKeyEncrypt(byte[] publicKey, byte[] data);

        /// <summary>
        /// SM2私钥解密
        /// </summary>
        /// <param name="privateKey">私钥</param>
        /// <param name="cipherData">经过SM2公钥加密过的数据</param>
        /// <returns>经过SM2解密后的数据{@type byte[]}</returns>
        byte[] privateKeyDecrypt(byte[] privateKey, byte[] cipherData);
    }
}
