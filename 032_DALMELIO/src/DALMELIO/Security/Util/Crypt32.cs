using System;
using System.Runtime.InteropServices;

namespace DALMELIO.Security.Util
{
    /// <summary>
    /// The CryptoAPI calls (advapi32, Windows only) CryptoHelper uses for RC4 file encryption.
    /// </summary>
    internal static class Crypt32
    {
        public const uint PROV_RSA_FULL = 1;
        /// <summary>
        /// Acquires a context without a key container. This is enough for hashing and derived
        /// session keys, but none are persisted.
        /// </summary>
        public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptCreateHash(IntPtr hProv, uint Algid, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dataLen, uint flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDeriveKey(IntPtr hProv, int Algid, IntPtr hBaseData, int flags, ref IntPtr phKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyHash(IntPtr hHash);

        /// <summary>
        /// pdwDataLen goes in as the plaintext length and comes out as the result length. dwBufLen
        /// is the size of pbData. RC4 is a stream cipher, so both lengths match.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen, uint dwBufLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen);

        /// <summary>
        /// Every acquired context must be released, and every hash destroyed, or the handles stay
        /// open.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
