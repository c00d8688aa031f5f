using System;
using System.Security.Cryptography;
using System.Text;

namespace DALMELIO.Framework
{
    public static class MD5Helper
    {
               
        /// <summary>
        /// Returns the MD5 of the string as 32 upper-case hex characters; encoding defaults to
        /// UTF-8.
        /// </summary>
        public static string GetMD5FromString(string stringValue, Encoding encode = null)
        {
            if (encode == null)
            {
                encode = Encoding.UTF8;
            }

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Data = md5.ComputeHash(encode.GetBytes(stringValue));

            StringBuilder result = new StringBuilder();
            foreach (var c in md5Data)
            {
                // X2 pads each byte to two upper-case hex digits, so byte 10 becomes "0A".
                result.Append(c.ToString("X2"));
            }
            return result.ToString();
        }


        /// <summary>
        /// Uses ASCII, so non-ASCII characters hash differently than with GetMD5FromString.
        /// </summary>
        [Obsolete("该方法已过时，请使用GetMD5FromString")]
        public static string CreateMD5Hash(string input)
        {
                       // Create a new instance of the MD5CryptoServiceProvider object.  
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.  
            byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes  
            // and create a string.  
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data   
            // and format each one as a hexadecimal string.  
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("X2"));
            }

            // Return the hexadecimal string.  
            return sBuilder.ToString();
        }
    }
}
