using DALMELIO.Core.Util;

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
            // This is a thin wrapper; the output format is the one FileHelper.GetMD5HashFromFile
            // returns.
            return FileHelper.GetMD5HashFromFile(file);
        }
    }
}
