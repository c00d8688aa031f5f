using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// 通用加密帮助
    /// </summary>
    public static class commonCryptoHelper
    {
        /// <summary>
        /// 文件MD5(小写十六进制)
        /// </summary>
        public static string MD5FileHash(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(stream)) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
