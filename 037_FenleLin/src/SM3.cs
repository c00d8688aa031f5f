/*
 * Computes SM3 digests through a native library, one call each. The algorithm handle is fetched
 * once when the class initializes and is shared by every call, while each digest creates its own
 * context, runs doDigest and frees the context after success.
 */
using System;

using System.Runtime.InteropServices;

namespace FenleLin
{
    public class SM3
    {
        /// <summary>
        /// Set by the static initializer before first use, so a native load failure surfaces when
        /// SM3 is first touched.
        /// </summary>
        public static IntPtr digest = WRP_sm3();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WRP_DIGEST_CTX_new();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WRP_sm3();

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_DIGEST_doDigest(IntPtr ctx, IntPtr digest, byte[] data, uint data_len, byte[] md, IntPtr md_size);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_DIGEST_init(IntPtr ctx, IntPtr digest);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_DIGEST_update(IntPtr ctx, byte[] data, uint data_len);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint WRP_DIGEST_doFinal(IntPtr ctx, byte[] md, IntPtr md_size);

        [DllImport("crypto_Win32_Release.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WRP_DIGEST_CTX_free(IntPtr ctx);


        /// <summary>
        /// Returns a 32-byte digest; null throws, but an empty array is passed on to native code.
        /// mdLen starts at 32 so the native side sees the capacity through returnMdLen; any length
        /// it writes back is not used, since SM3 output is always 32 bytes.
        /// </summary>
        public static unsafe byte[] sm3Digest(byte[] text)
        {
            if (text == null)
            {
                throw new Exception(String.Format("sm3Digest Input text Null"));
            }

            byte[] md = new byte[32];

            IntPtr digest_ctx = WRP_DIGEST_CTX_new();
            uint rv;
            uint textLen = (uint)text.Length;
            uint mdLen = (uint)md.Length;
            IntPtr returnMdLen = new IntPtr(&mdLen);

            rv = WRP_DIGEST_doDigest(digest_ctx, digest, text, textLen, md, returnMdLen);

            if (rv != 0)
            {
                throw new Exception(String.Format("WRP_DIGEST_doDigest 0x%08x", rv));
            }

            WRP_DIGEST_CTX_free(digest_ctx);
            return md;

        }
    }
}
