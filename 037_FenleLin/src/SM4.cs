/*
 * Performs SM4 encryption and decryption in ECB or CBC mode through a native cipher library. The
 * two cipher handles and the padding flag are static and shared; each call creates its own
 * context, initializes it with a handle, key and IV, optionally turns on padding, feeds all input
 * through one Update and collects the tail with doFinal. The two outputs are joined into an array
 * sized from the lengths the native side reports. All four methods follow this same sequence and
 * differ only in direction, cipher handle and where the IV comes from.
 */
using System;
using System.Runtime.InteropServices;

namespace FenleLin
{
    // sm4 algorithm
    public class SM4
    {
        /// <summary>
        /// Handles fetched once during type initialization and passed to every init call: ECB
        /// methods use pCipher_ecb and CBC methods use pCipher_cbc.
        /// </summary>
        private static IntPtr pCipher_ecb = WRP_sm4_ecb();
        private static IntPtr pCipher_cbc = WRP_sm4_cbc();
        /// <summary>
        /// Flag id given to WRP_CIPHER_set_flag with value 1 to enable padding on one context.
        /// </summary>
        private static uint WRP_FLAG_IS_PAD = 0x0001;

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WRP_sm4_ecb();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WRP_sm4_cbc();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WRP_CIPHER_CTX_new();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_CIPHER_Encrypt_init(IntPtr ctx, IntPtr cipher,
                              byte[] key, byte[] iv);


        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_CIPHER_Decrypt_init(IntPtr ctx, IntPtr cipher,
                              byte[] key, byte[] iv);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_CIPHER_Update(IntPtr ctx, /*const*/ byte[] intext, uint inlen,
                        byte[] outtext, IntPtr outlen);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_CIPHER_doFinal(IntPtr ctx, byte[] remain_text, IntPtr remain_textlen);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_CIPHER_CTX_free(IntPtr ctx);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WRP_CIPHER_set_flag(IntPtr ctx, uint flag, uint val);

        /// <summary>
        /// Encrypts in ECB mode. key goes to the init call without a length, so it must hold the 16
        /// bytes of an SM4 key; the local iv array exists only because the init call takes one.
        /// </summary>
        public static unsafe byte[] sm4_ecb_enc(byte[] key, byte[] inputData, bool withPadding)
        {
            byte[] iv = new byte[16];

            // outBuf gets the largest multiple of 16 not above the input length, plus 16: 20 bytes
            // give (20+16)/16*16 = 32, 16 give 32 and 0 give 16, so it is always longer than the
            // input.
            uint inlen = (uint)inputData.Length;
            // 分组大小+码字大小(填充一个完整的分组)
            byte[] outBuf = new byte[(inputData.Length + 16)/16*16];

            IntPtr ctx = WRP_CIPHER_CTX_new();

            // returnOutLen points at outLen for both native calls, so outLen first carries
            // outBuf's capacity into Update and then holds the count Update wrote.
            uint outLen = (uint)outBuf.Length;
            IntPtr returnOutLen = new IntPtr(&outLen);

            uint rv;

            uint realOutLen = 0;
            rv = WRP_CIPHER_Encrypt_init(ctx, pCipher_ecb, key, iv);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Encrypt_init 0x%08x", rv));
            }

            // Padding is enabled after init and before the single Update, so the whole input goes
            // through the configured context; without the flag, no set_flag call is made.
            if (withPadding)
            {
                WRP_CIPHER_set_flag(ctx, WRP_FLAG_IS_PAD, 1u);
            }

            rv = WRP_CIPHER_Update(ctx, inputData, inlen, outBuf, returnOutLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Update 0x%08x", rv));
            }

            // Update's length must be saved before outLen is reset to 16, because doFinal writes
            // through the same pointer and would overwrite it.
            realOutLen = outLen;
            byte[] finalBuf = new byte[16];

            outLen = (uint)finalBuf.Length;
            rv = WRP_CIPHER_doFinal(ctx, finalBuf, returnOutLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_doFinal 0x%08x", rv));
            }

            // The result holds only the reported bytes: realOutLen 16 and a final outLen of 16
            // give a 32-byte array, and unreported space in outBuf is dropped.
            byte[] data = new byte[realOutLen + outLen];
            Array.Copy(outBuf, data, realOutLen);
            Array.Copy(finalBuf, 0, data, realOutLen, outLen);

            WRP_CIPHER_CTX_free(ctx);

            return data;
        }

        /// <summary>
        /// Decrypts in ECB mode with the same sizing, flag handling and two-part collection as
        /// sm4_ecb_enc; outBuf is always longer than the input, leaving room for Update's output.
        /// </summary>
        public static unsafe byte[] sm4_ecb_dec(byte[] key, byte[] inputData, bool withPadding)
        {
            byte[] iv = new byte[16];
            uint inlen = (uint)inputData.Length;
            byte[] outBuf = new byte[(inputData.Length + 16)/16*16];

            IntPtr ctx = WRP_CIPHER_CTX_new();

            uint outLen = (uint)outBuf.Length;
            IntPtr returnOutLen = new IntPtr(&outLen);

            uint rv;

            uint realOutLen = 0;
            rv = WRP_CIPHER_Decrypt_init(ctx, pCipher_ecb, key, iv);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Encrypt_init 0x%08x", rv));
            }

            if (withPadding)
            {
                WRP_CIPHER_set_flag(ctx, WRP_FLAG_IS_PAD, 1u);
            }

            rv = WRP_CIPHER_Update(ctx, inputData, inlen, outBuf, returnOutLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Update 0x%08x", rv));
            }

            // As in encryption, Update's count is kept before outLen is reused as doFinal's
            // capacity.
            realOutLen = outLen;
            byte[] finalBuf = new byte[16];

            outLen = (uint)finalBuf.Length;
            rv = WRP_CIPHER_doFinal(ctx, finalBuf, returnOutLen);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_doFinal 0x%08x", rv));
            }

            byte[] data = new byte[realOutLen + outLen];
            Array.Copy(outBuf, data, realOutLen);
            Array.Copy(finalBuf, 0, data, realOutLen, outLen);

            WRP_CIPHER_CTX_free(ctx);

            return data;
        }

        /// <summary>
        /// Encrypts in CBC mode with a caller-supplied IV; key and IV reach init without lengths,
        /// so each must hold the 16 bytes SM4 uses.
        /// </summary>
        public static unsafe byte[] sm4_cbc_enc(byte[] key, byte[] inputData, byte[] iv, bool withPadding)
        {
            uint inlen = (uint)inputData.Length;
            byte[] outBuf = new byte[(inputData.Length + 16)/16*16];

            IntPtr ctx = WRP_CIPHER_CTX_new();

            uint outLen = (uint)outBuf.Length;
            IntPtr returnOutLen = new IntPtr(&outLen);

            uint rv;

            uint realOutLen = 0;
            rv = WRP_CIPHER_Encrypt_init(ctx, pCipher_cbc, key, iv);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Encrypt_init 0x%08x", rv));
            }
            
            if (withPadding)
            {
                WRP_CIPHER_set_flag(ctx, WRP_FLAG_IS_PAD, 1u);
            }

            rv = WRP_CIPHER_Update(ctx, inputData, inlen, outBuf, returnOutLen);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Update 0x%08x", rv));
            }

            realOutLen = outLen;
            byte[] finalBuf = new byte[16];

            outLen = (uint)finalBuf.Length;
            rv = WRP_CIPHER_doFinal(ctx, finalBuf, returnOutLen);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_doFinal 0x%08x", rv));
            }

            byte[] data = new byte[realOutLen + outLen];
            Array.Copy(outBuf, data, realOutLen);
            Array.Copy(finalBuf, 0, data, realOutLen, outLen);

            WRP_CIPHER_CTX_free(ctx);

            return data;
        }

        /// <summary>
        /// Decrypts in CBC mode; the IV must equal the one used for encryption, since CBC
        /// decryption of the first block depends on it.
        /// </summary>
        public static unsafe byte[] sm4_cbc_dec(byte[] key, byte[] inputData, byte[] iv, bool withPadding)
        {
            uint inlen = (uint)inputData.Length;
            byte[] outBuf = new byte[(inputData.Length + 16)/16*16];

            IntPtr ctx = WRP_CIPHER_CTX_new();

            uint outLen =(uint)outBuf.Length;
            IntPtr returnOutLen = new IntPtr(&outLen);

            uint rv;

            uint realOutLen = 0;
            rv = WRP_CIPHER_Decrypt_init(ctx, pCipher_cbc, key, iv);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Encrypt_init 0x%08x", rv));
            }

            if (withPadding)
            {
                WRP_CIPHER_set_flag(ctx, WRP_FLAG_IS_PAD, 1u);
            }

           rv = WRP_CIPHER_Update(ctx, inputData, inlen, outBuf, returnOutLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_Update 0x%08x", rv));
            }

            realOutLen = outLen;
            byte[] finalBuf = new byte[16];
            outLen = (uint)finalBuf.Length;
           rv = WRP_CIPHER_doFinal(ctx, finalBuf, returnOutLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_CIPHER_doFinal 0x%08x", rv));
            }

            byte[] data = new byte[realOutLen + outLen];
            Array.Copy(outBuf, data, realOutLen);
            Array.Copy(finalBuf, 0, data, realOutLen, outLen);

            WRP_CIPHER_CTX_free(ctx);

            return data;
        }

    }
}
