using System;
using System.Runtime.InteropServices;

namespace DALMELIO.Framework
{
    /// <summary>
    /// CryptoAPI (advapi32) calls used for RC4 file encryption with a key derived from an MD5 hash.
    /// </summary>
    public static class Crypt32
    {
        public const uint PROV_RSA_FULL = 1;
        /// <summary>
        /// Acquires a context that needs no key container, so the container name can be null.
        /// </summary>
        public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
        /// <summary>
        /// Algorithm ids passed to CryptCreateHash (MD5) and CryptDeriveKey (RC4).
        /// </summary>
        public const uint CALG_MD5 = 0x00008003;
        public const uint CALG_RC4 = 0x00006801;

        /// <summary>
        /// CharSet.Unicode binds the wide-character entry point. SetLastError lets
        /// Marshal.GetLastWin32Error read the reason after a false return.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptCreateHash(IntPtr hProv, uint algId, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dataLen, uint flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDeriveKey(IntPtr hProv, uint Algid, IntPtr hBaseData, uint flags, ref IntPtr phKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyHash(IntPtr hHash);

        /// <summary>
        /// Works in place. pdwDataLen is the input length going in and the output length coming
        /// out. dwBufLen is pbData's capacity; for RC4 the output length equals the input length.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen, uint dwBufLen);

        /// <summary>
        /// Decrypts pbData in place and sets pdwDataLen to the plaintext length.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
