namespace FenleLin
{
    /// <summary>
    /// Mode, iv and padding belong to the implementing instance, so encrypt and decrypt need
    /// identically configured instances.
    /// </summary>
    public interface ISymKeyOperateUtil
    {
        /// <summary>
        /// 使用对称密钥加密
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="data">待加密的数据</param>
        /// <returns>{@type byte[]} 对称密钥加密后的数据</returns>
        byte[] encData(byte[] key, byte[] data);

        /// <summary>
        /// 使用对称密钥解密
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="cipherData">已经经过对称密钥(sm4)加密的数据{@type byte[]}(数据长度必须为16byte的整数倍)</param>
        /// <returns>{@type byte[]} 经过对称密钥解密后的原文数据</returns>
        byte[] decData(byte[] key, byte[] cipherData);

    }
}
