/*
 * Provides hex conversion, MD5 and SHA-based hashing of strings and files, random hex tokens, and
 * password-based file encryption with RC4 (through the Windows CryptoAPI) and with AES (in .NET).
 * BytesToHex is the shared output step for the hash and random-token methods. The AES routines
 * derive both key and IV from the uppercase SHA-1 hex of the password and process the file in
 * fixed-size chunks, each padded on its own, so AESDecryptFile must read in the chunk size that
 * encryption produces. The RC4 routines derive a key from an MD5 hash of the password and stream
 * the file in 512-byte pieces, so the output length equals the input length.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Static, so MD5FileHash and MD5StringHash can be called as extension methods on a string.
    /// </summary>
    public static class SecurityHelper
    {
        #region 定义常量
        /// <summary>
        /// 对文件加密所读取buffer长度限制
        /// </summary>
        private const int ENCRYPT_BUFFER_LENGTH = 4096;

        /// <summary>
        /// 对文件解密所读取buffer长度限制
        /// </summary>
        private const int DECRYPT_BUFFER_LENGTH = ENCRYPT_BUFFER_LENGTH + 16;
        #endregion

        #region 基本数据类型相关方法
        /// <summary> 
        /// 转化字节数组到字符串
        /// </summary> 
        /// <param name="bytes"> 
        /// 字节数组
        /// </param>
        /// <param name="span"> 
        /// 分隔符
        /// </param>
        /// <returns> 
        /// 字符串
        /// </returns> 
        public static string BytesToHex(byte[] bytes, string span = "")
        {
            // Each byte becomes two uppercase hex digits preceded by span, so the separator also
            // comes before the first byte: {0x0A, 0xFF} with "-" gives "-0A-FF".
            StringBuilder str = new StringBuilder();
            // A null array yields an empty string rather than an exception.
            if (bytes != null)
            {
                foreach (byte num in bytes)
                    str.Append(span + num.ToString("X2"));
            }
            return str.ToString();
        }



        /// <summary>
        /// 转份文件的Hash字符地址为字节
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] HexToBytes(string value)
        {
            // An odd-length input gets one trailing '0', so "ABC" becomes "ABC0" and decodes to
            // {0xAB, 0xC0}, while even lengths are unchanged. A null value throws here, and
            // non-hex characters make Convert.ToByte throw a FormatException.
            value = value.PadRight(value.Length + value.Length % 2, '0');
            byte[] buffer = new byte[value.Length / 2];
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = System.Convert.ToByte(value.Substring(i * 2, 2), 16);
            return buffer;
        }

        #endregion

        #region MD5哈希字符串
        /// <summary>
        /// MD5哈希字符数组
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string MD5Hash(byte[] datas)
        {
            // Hashes the whole array through a MemoryStream and returns 32 uppercase hex
            // characters with no separator.
            using (MemoryStream fs = new MemoryStream(datas))
                return BytesToHex((new MD5CryptoServiceProvider()).ComputeHash(fs));
        }

        /// <summary>
        /// Extension method on a file path. FileShare.Read lets other readers keep the file open
        /// while it is hashed, but the open fails if another handle already holds the file for
        /// writing.
        /// </summary>
        public static string MD5FileHash(this string file)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read))
                return BytesToHex((new MD5CryptoServiceProvider()).ComputeHash(fs));
        }

        /// <summary>
        /// Computes the same file hash as MD5FileHash but returns the raw 16 bytes instead of hex.
        /// </summary>
        public static byte[] MD5FileHashBytes(string file)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                return (new MD5CryptoServiceProvider()).ComputeHash(fs);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string, so non-ASCII text gives the same digest on every
        /// machine.
        /// </summary>
        public static string MD5StringHash(this string value)
        {
            return BytesToHex(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// Hashes in two stages: the SHA-256 digest is first turned into 64 uppercase hex
        /// characters, and MD5 is then taken over the UTF-8 bytes of that text rather than over the
        /// raw digest. The result has 32 characters.
        /// </summary>
        public static string SHA256_MD5StringHash(string value)
        {
            SHA256 sha256 = new SHA256CryptoServiceProvider();
            string sha256Result = BytesToHex(sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)));
            return BytesToHex(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(sha256Result)));
        }
        #endregion

        /// <summary>
        /// Fills len random bytes and returns them as hex, so the string is twice as long as len;
        /// the default of 128 gives 256 characters. A negative len throws when the array is
        /// allocated.
        /// </summary>
        public static string GetRandom(int len = 128)
        {
            byte[] buf = new byte[len];
            (new RNGCryptoServiceProvider()).GetBytes(buf);
            return BytesToHex(buf);
        }

        #region RC4加密解密文件
        /// <summary>
        /// Keys RC4 from the MD5 of the password and writes source to dest in 512-byte pieces. RC4
        /// is a stream cipher, so each piece keeps its length and the output file matches the input
        /// size.
        /// </summary>
        public static void RC4EncryptFile(string source, string dest, string key)
        {
            IntPtr hProvider = IntPtr.Zero;
            IntPtr pHash = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            // Get handle to the crypto provider 
            Crypt32.CryptAcquireContext(ref hProvider, null, null, Crypt32.PROV_RSA_FULL, Crypt32.CRYPT_VERIFYCONTEXT);
            // The provider acquired above with CRYPT_VERIFYCONTEXT has no key container. The MD5
            // hash object created here collects the password bytes for key derivation.
            Crypt32.CryptCreateHash(hProvider, Crypt32.CALG_MD5, IntPtr.Zero, 0, ref pHash);

            // On .NET Framework, Encoding.Default is the system code page, so a non-ASCII password
            // can produce different bytes, and so a different key, on machines with other code
            // pages.
            byte[] bySecretKey = Encoding.Default.GetBytes(key);
            Crypt32.CryptHashData(pHash, bySecretKey, (uint)bySecretKey.Length, 0);
            Crypt32.CryptDeriveKey(hProvider, Crypt32.CALG_RC4, pHash, 0, ref hKey);

            // The hash object is needed only to derive hKey, so it is released before the file
            // loop.
            Crypt32.CryptDestroyHash(pHash);

            // FileShare.None locks the source for the whole run, and dest is created or truncated.
            using (FileStream fsSource = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.None))
            using (FileStream fsEncrypted = new FileStream(dest, FileMode.Create))
            {
                byte[] data = new byte[512];

                bool final = false;
                do
                {
                    uint count = (uint)fsSource.Read(data, 0, 512);

                    // final becomes true once the read reaches the end of the file, so only the
                    // last CryptEncrypt call is flagged final. An empty source still runs the loop
                    // once with count 0.
                    final = fsSource.Position >= fsSource.Length;
                    // Encrypts in place in data. count serves as both the data length and the
                    // buffer size, which works because RC4 adds no bytes.
                    Crypt32.CryptEncrypt(hKey, IntPtr.Zero, final, 0, data, ref count, count);
                    fsEncrypted.Write(data, 0, (int)count);
                }
                while (!final);
            }
            Crypt32.CryptReleaseContext(hProvider, 0);
        }

        /// <summary>
        /// Mirrors RC4EncryptFile. The same password derives the same key, and the same 512-byte
        /// loop restores the original bytes.
        /// </summary>
        public static void RC4DecryptFile(string source, string dest, string key)
        {
            IntPtr hProvider = IntPtr.Zero;
            IntPtr pHash = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            // Get handle to the crypto provider 
            Crypt32.CryptAcquireContext(ref hProvider, null, null, Crypt32.PROV_RSA_FULL, Crypt32.CRYPT_VERIFYCONTEXT);
            Crypt32.CryptCreateHash(hProvider, Crypt32.CALG_MD5, IntPtr.Zero, 0, ref pHash);

            byte[] bySecretKey = Encoding.Default.GetBytes(key);
            Crypt32.CryptHashData(pHash, bySecretKey, (uint)bySecretKey.Length, 0);
            Crypt32.CryptDeriveKey(hProvider, Crypt32.CALG_RC4, pHash, 0, ref hKey);

            Crypt32.CryptDestroyHash(pHash);

            using (FileStream fsSource = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.None))
            using (FileStream fsDecrypted = new FileStream(dest, FileMode.Create))
            {
                byte[] data = new byte[512];

                bool final = false;
                do
                {
                    uint count = (uint)fsSource.Read(data, 0, 512);

                    final = fsSource.Position >= fsSource.Length;
                    // Decrypts in place, and count is unchanged for a stream cipher.
                    Crypt32.CryptDecrypt(hKey, IntPtr.Zero, final, 0, data, ref count);
                    fsDecrypted.Write(data, 0, (int)count);
                }
                while (!final);
            }
            Crypt32.CryptReleaseContext(hProvider, 0);
        }
        #endregion

        #region AES加密解密文件

        /// <summary>
        /// Passes each chunk of ENCRYPT_BUFFER_LENGTH bytes through TransformFinalBlock on its own,
        /// so every chunk gets its own PKCS7 padding. Only a reader that uses the matching chunk
        /// sizes, as AESDecryptFile does, can reverse the output.
        /// </summary>
        public static void AESEncryptFile(string fileIn, string fileOut, string key)
        {
            // GetSha1Hash returns 40 uppercase hex characters. Characters 0–15 become iV and
            // characters 24–39 become keyString.
            string originalString = GetSha1Hash(key);
            string iV = originalString.Substring(0, 16); ;
            string keyString = originalString.Substring(originalString.Length - 16); ;

            using (FileStream fsInput = new FileStream(fileIn, FileMode.Open, FileAccess.Read, FileShare.None))
            using (FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create))
            {
                //设置当前的读取Buffer大小
                int bufferLen = ENCRYPT_BUFFER_LENGTH;

                // currentpos is the 1-based index of the chunk about to be read. For a 10000-byte
                // file, bufferLen_END = 10000 % 4096 = 1808 and bufferLen_Count = 3, so chunks of
                // 4096, 4096 and 1808 bytes are read.
                long currentpos = 1; //从1开始计到总长度刚好等调整大小后的Buffer长度
                //最后一次读取的Buffer长度
                long bufferLen_END = fsInput.Length % ENCRYPT_BUFFER_LENGTH;

                //总共计算的长度
                long bufferLen_Count = (long)Math.Ceiling(fsInput.Length / (double)ENCRYPT_BUFFER_LENGTH);

                byte[] filebuffer = new byte[bufferLen];
                byte[] encryptedDatas = null;

                bool final = false;

                try
                {

                    #region AES加密
                    RijndaelManaged aes = new RijndaelManaged();
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.KeySize = 128;
                    aes.BlockSize = 128;
                    // The 16 ASCII hex characters of iV are copied into the 16-byte AES key; since
                    // hex text is always 16 bytes here, no truncation or zero-filling occurs. The
                    // characters of keyString become the IV, and AESDecryptFile assigns them the
                    // same way.
                    byte[] inputKey = Encoding.UTF8.GetBytes(iV);
                    byte[] aesKey = new byte[16];
                    int len = inputKey.Length;
                    if (len > aesKey.Length)
                        len = aesKey.Length;
                    Array.Copy(inputKey, aesKey, len);

                    aes.Key = aesKey;
                    aes.IV = Encoding.UTF8.GetBytes(keyString);
                    ICryptoTransform transform = aes.CreateEncryptor();
                    #endregion


                    #region
                    do
                    {
                        // The buffer shrinks to the remainder only on the last chunk, and only
                        // when that remainder is non-zero. When the length is an exact multiple of
                        // 4096, every chunk is full size.
                        if ((currentpos == bufferLen_Count) && bufferLen_END != 0)
                        {
                            //调整读取buffer的长度
                            bufferLen = (int)bufferLen_END;
                            filebuffer = new byte[bufferLen];
                        }

                        int count = fsInput.Read(filebuffer, 0, bufferLen);

                        // With an empty input, bufferLen_Count is 0, the first read returns 0 and
                        // final is already true, so a single 16-byte padding block is written.
                        final = fsInput.Position >= fsInput.Length;
                        // A full 4096-byte chunk grows to 4112 bytes because PKCS7 adds a whole
                        // block to block-aligned input. In the 10000-byte example the chunks
                        // become 4112, 4112 and 1824 bytes, 10048 in all.
                        encryptedDatas = EncryptAES(filebuffer, count, transform);
                        fsEncrypted.Write(encryptedDatas, 0, encryptedDatas.Length);

                        currentpos++;
                    }
                    while (!final);
                    #endregion
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The streams are flushed and closed here even on failure, and the enclosing
                    // using blocks then dispose them again.
                    fsInput?.Flush();
                    fsInput?.Close();
                    fsEncrypted?.Flush();
                    fsEncrypted?.Close();
                }
            }
        }

        /// <summary>
        /// Reads chunks of DECRYPT_BUFFER_LENGTH (4096 + 16 = 4112) bytes, the size of each full
        /// encrypted chunk, and decrypts each with TransformFinalBlock, which strips that chunk's
        /// padding.
        /// </summary>
        public static void AESDecryptFile(string fileIn, string fileOut, string key)
        {
            using (FileStream fsInput = new FileStream(fileIn, FileMode.Open, FileAccess.Read, FileShare.None))
            using (FileStream fsDecrypted = new FileStream(fileOut, FileMode.Create))
            {
                // Derives the key and IV from the password exactly as AESEncryptFile does.
                string originalString = GetSha1Hash(key);
                string iV = originalString.Substring(0, 16); ;
                string keyString = originalString.Substring(originalString.Length - 16); ;

                //设置当前的读取Buffer大小
                int bufferLen = DECRYPT_BUFFER_LENGTH;

                // For the 10048-byte file from the encryption example, 10048 % 4112 = 1824 and
                // bufferLen_Count = 3, so the chunk boundaries line up with those written by
                // encryption.
                long currentpos = 1; //从1开始计到总长度刚好等调整大小后的Buffer长度
                //最后一次读取的Buffer长度
                long bufferLen_END = fsInput.Length % DECRYPT_BUFFER_LENGTH;

                //总共计算的长度
                long bufferLen_Count = (long)Math.Ceiling(fsInput.Length / (double)DECRYPT_BUFFER_LENGTH);

                byte[] filebuffer = new byte[bufferLen];
                byte[] encryptedDatas = null;

                bool final = false;

                try
                {
                    #region AES解密
                    RijndaelManaged aes = new RijndaelManaged();
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.KeySize = 128;
                    aes.BlockSize = 128;
                    byte[] inputKey = Encoding.UTF8.GetBytes(iV);
                    byte[] aesKey = new byte[16];
                    int len = inputKey.Length;
                    if (len > aesKey.Length)
                        len = aesKey.Length;
                    Array.Copy(inputKey, aesKey, len);

                    aes.Key = aesKey;
                    aes.IV = Encoding.UTF8.GetBytes(keyString);
                    // Uses the same key and IV as encryption, but with a decryptor. A wrong
                    // password or a misaligned chunk can make TransformFinalBlock throw a
                    // CryptographicException on bad padding.
                    ICryptoTransform transform = aes.CreateDecryptor();
                    #endregion

                    #region
                    do
                    {
                        if ((currentpos == bufferLen_Count) && bufferLen_END != 0)
                        {
                            //调整读取buffer的长度
                            bufferLen = (int)bufferLen_END;
                            filebuffer = new byte[bufferLen];
                        }

                        int count = fsInput.Read(filebuffer, 0, bufferLen);

                        final = fsInput.Position >= fsInput.Length;
                        // Each decrypted chunk has its padding removed, so a full 4112-byte chunk
                        // yields 4096 bytes again.
                        encryptedDatas = DecryptAES(filebuffer, count, transform);
                        fsDecrypted.Write(encryptedDatas, 0, encryptedDatas.Length);

                        currentpos++;
                    }
                    while (!final);
                    #endregion
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    fsInput?.Flush();
                    fsInput?.Close();
                    fsDecrypted?.Flush();
                    fsDecrypted?.Close();
                }
            }
        }

        /// <summary>
        /// Encrypts and pads only the first bufferLength bytes of the array, so only the bytes
        /// actually read are encrypted.
        /// </summary>
        static byte[] EncryptAES(byte[] plainText, int bufferLength, ICryptoTransform transform)
        {
            return transform.TransformFinalBlock(plainText, 0, bufferLength);
        }

        /// <summary>
        /// Removes PKCS7 padding from bufferLength bytes; that length must be a multiple of 16.
        /// </summary>
        static byte[] DecryptAES(byte[] encryptedData, int bufferLength, ICryptoTransform transform)
        {
            return transform.TransformFinalBlock(encryptedData, 0, bufferLength);
        }

        /// <summary>
        /// Produces 40 uppercase characters from the UTF-8 bytes of input, the same text BytesToHex
        /// would give for the SHA-1 digest, because the lowercase digits are upper-cased at the
        /// end.
        /// </summary>
        static string GetSha1Hash(string input)
        {
            byte[] temp = Encoding.UTF8.GetBytes(input);
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] result = sha1.ComputeHash(temp);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                builder.Append(result[i].ToString("x2"));
            }
            return builder.ToString().ToUpper();
        }
        #endregion
    }
}
