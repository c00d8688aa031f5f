using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DALMELIO.Core.Util
{
    /// <summary>File and folder copies, deletes and hashes used by the solution and the add-ins.</summary>
    public static class FileHelper
    {
        /// <summary>Copies a file, creating the target folder.</summary>
        public static void Copy(string src, string dest, bool overwrite)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(dest));
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.Copy(src, dest, overwrite);
        }

        /// <summary>
        /// Copies the folder sourceDir into destDir (destDir\name), overwriting files already there; a sourceDir that
        /// ends with a separator copies its contents into destDir instead.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destDir)
        {
            var contents = sourceDir.EndsWith("\\") || sourceDir.EndsWith("/");
            CopyDirectory(sourceDir.TrimEnd('\\', '/'), destDir, false, new string[0], !contents);
        }

        /// <summary>
        /// Copies sourceDir into destDir: with includeRoot the folder itself (destDir\name), else its contents. Files
        /// and folders named in exclude are passed over; move removes the source once copied.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destDir, bool move, string[] exclude, bool includeRoot)
        {
            var src = new DirectoryInfo(sourceDir);
            if (!src.Exists)
                throw new DirectoryNotFoundException(sourceDir);
            if (includeRoot)
                destDir = Path.Combine(destDir, src.Name);
            Directory.CreateDirectory(destDir);
            foreach (var file in src.GetFiles())
                if (Array.IndexOf(exclude, file.Name) < 0)
                    file.CopyTo(Path.Combine(destDir, file.Name), true);
            foreach (var dir in src.GetDirectories())
                if (Array.IndexOf(exclude, dir.Name) < 0)
                    CopyDirectory(dir.FullName, Path.Combine(destDir, dir.Name), false, exclude, false);
            if (move)
                src.Delete(true);
        }

        /// <summary>Deletes a folder and everything in it; a missing folder is ignored. True once it is gone.</summary>
        public static bool DelFolder(string dir)
        {
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return true;
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(dir, true);
            return true;
        }

        /// <summary>The MD5 of the file's bytes as 32 lower-case hex digits.</summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(fs);
                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    public static class PathHelper
    {
        /// <summary>
        /// Resolves "." and ".." steps of a path written with the given separator:
        /// FormatPath("a/b/../c", '/') gives "a/c".
        /// </summary>
        public static string FormatPath(string path, char separator)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var parts = new System.Collections.Generic.List<string>();
            foreach (var part in path.Split(separator))
            {
                if (part == "." || part.Length == 0)
                    continue;
                if (part == ".." && parts.Count > 0 && parts[parts.Count - 1] != "..")
                    parts.RemoveAt(parts.Count - 1);
                else
                    parts.Add(part);
            }
            return string.Join(separator.ToString(), parts);
        }
    }

    /// <summary>Amounts written out in Chinese capital figures (人民币大写).</summary>
    public static class EcanRMB
    {
        static readonly string Digits = "零壹贰叁肆伍陆柒捌玖";
        static readonly string[] Units = { "", "拾", "佰", "仟" };
        static readonly string[] Sections = { "", "万", "亿", "万" };

        /// <summary>
        /// "1234.56" gives "壹仟贰佰叁拾肆元伍角陆分"; whole amounts end in "整"; a negative amount
        /// starts with "负". Text that is not a number throws FormatException.
        /// </summary>
        public static string CmycurD(string value)
        {
            decimal num = decimal.Parse(value.Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
            return CmycurD(num);
        }

        public static string CmycurD(decimal num)
        {
            string prefix = num < 0 ? "负" : "";
            num = Math.Round(Math.Abs(num), 2, MidpointRounding.AwayFromZero);
            long yuan = (long)Math.Floor(num);
            int cents = (int)((num - yuan) * 100);
            int jiao = cents / 10, fen = cents % 10;
            var sb = new StringBuilder();
            if (yuan > 0)
            {
                sb.Append(IntegerText(yuan)).Append("元");
            }
            if (jiao == 0 && fen == 0)
            {
                if (yuan == 0)
                    return "零元整";
                return prefix + sb.Append("整").ToString();
            }
            if (jiao > 0)
                sb.Append(Digits[jiao]).Append("角");
            else if (yuan > 0)
                sb.Append("零");
            if (fen > 0)
                sb.Append(Digits[fen]).Append("分");
            return prefix + sb.ToString();
        }

        static string IntegerText(long n)
        {
            string s = n.ToString();
            var sb = new StringBuilder();
            bool zeroPending = false;
            for (int i = 0; i < s.Length; i++)
            {
                int d = s[i] - '0';
                int pos = s.Length - 1 - i;
                if (d == 0)
                {
                    zeroPending = true;
                }
                else
                {
                    if (zeroPending)
                        sb.Append("零");
                    zeroPending = false;
                    sb.Append(Digits[d]).Append(Units[pos % 4]);
                }
                if (pos % 4 == 0 && pos > 0)
                {
                    int start = Math.Max(0, i - 3);
                    if (s.Substring(start, i - start + 1).Trim('0').Length > 0)
                        sb.Append(Sections[pos / 4]);
                }
            }
            return sb.ToString();
        }
    }
}
