/*
 * Wraps SM4 block encryption behind ISymKeyOperateUtil. A getInstance factory fixes the mode, IV
 * and padding flag when the object is built. encData and decData then check the key and length
 * rules before handing the work to the static SM4 ECB or CBC routine. The three fields are set
 * only in the private constructor, so an instance keeps one configuration and can be reused with
 * any number of keys. Every rule failure throws a plain System.Exception.
 */
using System;
using FenleLin;
namespace FenleLin
{
    public enum SymEncryptionMode
    {
        ECB_MODE, /**< ECB 加密模式 */
        CBC_MODE, /**< CBC 加密模式 */
    }

    public class SM4Impl : ISymKeyOperateUtil
    {
        private SymEncryptionMode encryptionMode;
        private byte[] iv;
        private bool withPadding;

        /// <summary>
        /// Private, so callers must go through getInstance, where the CBC IV check lives; the two
        /// overloads that take no mode fix ECB and a null iv, which the ECB path never passes to
        /// SM4.
        /// </summary>
        private SM4Impl(SymEncryptionMode encryptionMode, byte[] iv, bool withPadding)
        {
            this.encryptionMode = encryptionMode;
            this.iv = iv;
            this.withPadding = withPadding;
        }

        public static SM4Impl getInstance()
        {
            return new SM4Impl(SymEncryptionMode.ECB_MODE, null, true);
        }

        public static SM4Impl getInstance(bool withPadding)
        {
            return new SM4Impl(SymEncryptionMode.ECB_MODE, null, withPadding);
        }

        /// <summary>
        /// Padding is always on here. For ECB the iv is stored without checks and never read; for
        /// CBC it must be exactly 16 bytes, one SM4 block.
        /// </summary>
        public static SM4Impl getInstance(SymEncryptionMode encryptionMode, byte[] iv)
        {
            if (encryptionMode == SymEncryptionMode.CBC_MODE)
            {
                if (iv == null || iv.Length != 16)
                {
                    throw new Exception("iv is null or size error with cbc mode.");
                }
            }
            return new SM4Impl(encryptionMode, iv, true);
        }

        /// <summary>
        /// Same CBC IV rule as the overload above, but the caller chooses padding; TestAll2 uses
        /// this with CBC and both padding settings.
        /// </summary>
        public static SM4Impl getInstance(SymEncryptionMode encryptionMode, byte[] iv, bool withPadding)
        {
            if (encryptionMode == SymEncryptionMode.CBC_MODE)
            {
                if (iv == null || iv.Length != 16)
                {
                    throw new Exception("iv is null or size error with cbc mode.");
                }
            }
            return new SM4Impl(encryptionMode, iv, withPadding);
        }

        public byte[] encData(byte[] key, byte[] data)
        {
            if (key == null || key.Length != 16)
            {
                throw new Exception("key is null or size error.");
            }
            if (data == null || data.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }
            // Without padding the input must already fill whole 16-byte blocks: 16 or 32 bytes
            // pass, while 20 bytes (20 % 16 = 4) throws here before any SM4 call.
            if ((withPadding == false) && ((data.Length % 16) != 0))
            {
                throw new Exception("without padding enc data size error .");
            }

            if (encryptionMode == SymEncryptionMode.CBC_MODE)
            {
                return SM4.sm4_cbc_enc(key, data, iv, withPadding);
            }
            return SM4.sm4_ecb_enc(key, data, withPadding);
        }

        public byte[] decData(byte[] key, byte[] cipherData)
        {
            if (key == null || key.Length != 16)
            {
                throw new Exception("key is null or size error.");
            }
            // Ciphertext must be whole blocks whatever the padding flag, so 32 bytes pass and 33
            // throw; the flag itself is passed on to the SM4 routine.
            if (cipherData == null || cipherData.Length == 0 || ((cipherData.Length % 16) != 0))
            {
                throw new Exception("cipher data is null or size error.");
            }
            if (encryptionMode == SymEncryptionMode.CBC_MODE)
            {
                return SM4.sm4_cbc_dec(key, cipherData, iv, withPadding);
            }
            return SM4.sm4_ecb_dec(key, cipherData, withPadding);
        }
    }
}
