/*
 * Wraps a native SM2 library through P/Invoke for public-key encryption, private-key decryption,
 * signing, verification, and SM3 hashing bound to an ID and a public key. Each operation creates a
 * context with SM2_new, loads one key with SM2_init in public or private mode, makes one native
 * call and, on the success path, frees the context with SM2_free. Output buffers are sized in
 * managed code, and their lengths are passed by address. Nonzero native codes become exceptions,
 * except that verify returns its check's code to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FenleLin
{
    // sm2 algorithm
    public class SM2
    {
        public const String dll_name = "crypto_Win32_Release.dll";
        /// <summary>
        /// Mode values for SM2_init: MODE_PUB is passed with public keys and MODE_PRIV with private
        /// keys, telling the native side how to read the key bytes.
        /// </summary>
        private static uint MODE_PUB = 0x0001;
        private static uint MODE_PRIV = 0x0002;

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr SM2_new();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SM2_free(IntPtr ctx);
        
        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SM2_gen_key(IntPtr ctx, byte[] random, uint randomlen);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SM2_init(IntPtr ctx, byte[] key, uint len, uint mode);
        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SM2_export(IntPtr ctx, byte[] key, IntPtr len, uint mode);
        
        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SM2_decrypt(IntPtr ctx, byte[] msg, uint msglen, byte[] outmsg, IntPtr outlen);
        
        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SM2_encrypt(IntPtr ctx, byte[] msg, uint msglen, byte[] outmsg, IntPtr outlen);
        
        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SWSM2_Sign(IntPtr ctx, byte[] hash, uint hashlen,
                                byte[] sigout, IntPtr outlen);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SWSM2_Verify(IntPtr ctx, byte[] hash, uint hashlen,
                                    byte[] sigout, uint siglen);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SM3_Digest_with_key(IntPtr sm2key, byte[] pucID, uint uiIDLength, byte[] data, uint data_len, byte[] md);

        /// <summary>
        /// Falls back to a fixed 16-byte ASCII ID, so its result equals the three-argument overload
        /// called with those same bytes.
        /// </summary>
        public static byte[] dataPreProcessSM3(byte[] publicKey, byte[] sourceData)
        {
            byte[] nDefaultID = Encoding.ASCII.GetBytes("1234567812345678");
            return dataPreProcessSM3(publicKey, sourceData, nDefaultID);
        }

        /// <summary>
        /// Loads the public key into a fresh context, then has SM3_Digest_with_key write a 32-byte
        /// digest computed from the ID, the data and that key. The key reaches the digest only
        /// through ctx, so SM2_init must run first, and a nonzero SM2_init code throws before any
        /// hashing.
        /// </summary>
        public static byte[] dataPreProcessSM3(byte[] publicKey, byte[] sourceData, byte[] id)
        {
            byte[] hash = new byte[32];

            IntPtr ctx = SM2_new();

            int rv;
            uint pkLen = (uint)publicKey.Length;
            uint dataLen = (uint)sourceData.Length;
            uint idLen = (uint)id.Length;

            rv = SM2_init(ctx, publicKey, pkLen, MODE_PUB);
            
            if (rv != 0)
            {
                throw new Exception(String.Format("SM2_init 0x%08x", rv));
            }

            SM3_Digest_with_key(ctx, id, idLen, sourceData, dataLen, hash);

            SM2_free(ctx);
       
            return hash;
        }

        /// <summary>
        /// Returns the native code unchanged: 0 means the signature matched, and SM2Impl maps any
        /// other value to false. inputData is passed as the hash argument, so callers pass a digest
        /// rather than the raw message.
        /// </summary>
        public static int verify(byte[] publicKey, byte[] inputData, byte[] sign)
        {
            IntPtr ctx = SM2_new();
            int rv;
            uint pkLen = (uint)publicKey.Length;
            rv = SM2_init(ctx, publicKey, pkLen, MODE_PUB);
            
            if (rv != 0)
            {
                // The context is released before throwing, so the failed key load leaves no native
                // allocation behind.
                SM2_free(ctx);
                throw new Exception(String.Format("SM2_init pk 0x%08x", rv));
            }

            uint dataLen = (uint)inputData.Length;
            uint sigLen = (uint)sign.Length;

            rv = SWSM2_Verify(ctx, inputData, dataLen, sign, sigLen);

            SM2_free(ctx);
            
            return rv;
        }

        /// <summary>
        /// Signs a digest with a private key. The length check runs after the key is loaded: a
        /// 20-byte input throws, while a 32-byte digest goes on to SWSM2_Sign.
        /// </summary>
        public static unsafe byte[] sign(byte[] privateKey, byte[] inputData)
        {
            IntPtr ctx = SM2_new();
            int rv;
            uint skLen = (uint)privateKey.Length;
             rv = SM2_init(ctx, privateKey, skLen, MODE_PRIV);
            if (rv != 0)
            {
                throw new Exception(String.Format("SM2_init sk 0x%08x", rv));
            }
            
            uint dataLen = (uint)inputData.Length;
            if (dataLen < 32)
            {
                throw new Exception(String.Format("nInputData length less than 32"));
            }

            // signLen starts at 64, giving the native call the buffer capacity through its
            // address; whatever length it writes back, the full 64-byte array is returned.
            byte[] sign = new byte[64];
            uint signLen = (uint)sign.Length;
            // 指针->System.IntPtr 二进制等价
            IntPtr returnSignLen = new IntPtr(&signLen);

            rv = SWSM2_Sign(ctx, inputData, dataLen, sign, returnSignLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("SWSM2_Sign 0x%08x", rv));
            }

            SM2_free(ctx);
            return sign;
        }

        /// <summary>
        /// Decrypts with a private key. Ciphertext must be longer than 96 bytes, and the plaintext
        /// buffer is its length minus 96: a 106-byte input yields a 10-byte buffer, while exactly
        /// 96 bytes throws.
        /// </summary>
        public static unsafe byte[] decrypt(byte[] privateKey, byte[] inputData)
        {
            IntPtr ctx = SM2_new();
            int rv;
            uint skLen = (uint)privateKey.Length;
             rv = SM2_init(ctx, privateKey, skLen, MODE_PRIV);
            if (rv != 0)
            {
                throw new Exception(String.Format("SM2_init sk 0x%08x", rv));
            }
            
            uint dataLen = (uint)inputData.Length;
            if (dataLen <= 96)
            {
                throw new Exception(String.Format("nInputData length less than 96"));
            }

            byte[] sign = new byte[dataLen - 96];
            uint signLen = (uint)sign.Length;
            // 指针->System.IntPtr 二进制等价  
            IntPtr returnSignLen = new IntPtr(&signLen);

            rv = SM2_decrypt(ctx, inputData, dataLen, sign, returnSignLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("SM2_decrypt pk 0x%08x", rv));
            }

            SM2_free(ctx);

            return sign;
        }

        /// <summary>
        /// Encrypts with a public key into a buffer 96 bytes longer than the input, so 10 bytes in
        /// gives 106 bytes out; the whole buffer is returned regardless of the length reported
        /// through signLen.
        /// </summary>
        public static unsafe byte[] encrypt(byte[] publicKey, byte[] inputData)
        {
            IntPtr ctx = SM2_new();
            int rv;
            uint skLen = (uint)publicKey.Length;
            rv = SM2_init(ctx,publicKey, skLen, MODE_PUB);
            if(rv!=0)
            {
                throw new Exception(String.Format("SM2_init pk 0x%08x", rv));
            }

            uint dataLen = (uint)inputData.Length;

            byte[] sign = new byte[dataLen+96];
            uint signLen = (uint)sign.Length;
            // 指针->System.IntPtr 二进制等价
            IntPtr returnSignLen = new IntPtr(&signLen);

            rv = SM2_encrypt(ctx, inputData, dataLen, sign, returnSignLen);
            if (rv != 0)
            {
                throw new Exception(String.Format("SM2_encrypt pk 0x%08x", rv));
            }

            SM2_free(ctx);
            return sign;
        }

    }
}
