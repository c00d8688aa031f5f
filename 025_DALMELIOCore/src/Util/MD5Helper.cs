/*
 * Computes MD5 digests as hex strings, from text or, through FileHelper, from a file's contents.
 * The two text methods hash different bytes and use different letter case, so they disagree even
 * for the same input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DALMELIO.Core.Util
{
    public static class MD5Helper
    {
        /// <summary>
        /// 创建一个md5字符串
        /// </summary>
        /// <param name="input">需要加密的字符串</param>
        /// <returns>返回32位长的md5字符串</returns>
        public static string CreateMD5Hash(string input)
        {
            // Use input string to calculate MD5 hash
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns each non-ASCII character into '?', so strings differing only in
            // such characters hash alike; the 16-byte digest is written as 32 uppercase hex
            // digits.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        // MD5 加密（小写）
        public static string GetMD5(string stringValue)
        {
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
            // Encoding.Unicode is UTF-16 little-endian, so "a" is hashed as the bytes 61 00,
            // unlike CreateMD5Hash which hashes 61; the result is 32 lowercase hex digits.
            byte[] targetData = Encoding.Unicode.GetBytes(stringValue);
            byte[] resultData = m5.ComputeHash(targetData);

            string s = null;

            //因为获取的资源是数组形式，所以可以使用for循环遍历
            for (int i = 0; i < resultData.Length; i++)
            {
                s += resultData[i].ToString("x2");
            }
            return s;
        }

        /// <summary>
        /// 得到文件的MD5码
        /// </summary>
        /// <param name="fileName">文件的名称</param>
        public static string GetMD5HashFromFile(string fileName)
        {
            return FileHelper.GetMD5HashFromFile(fileName);
        }
    }
}
