using System.Collections.Generic;
using System.IO;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 按扩展名列出目录下的文件
    /// </summary>
    public class FileGet
    {
        /// <summary>
        /// ext must include its leading dot, because Path.GetExtension returns ".pdf". Matching is
        /// exact but case-insensitive. A missing directory yields an empty list.
        /// </summary>
        public List<string> getFile(string path, string ext, bool includeSubDirs)
        {
            var files = new List<string>();
            if (!Directory.Exists(path)) return files;
            foreach (var f in Directory.GetFiles(path, "*", includeSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                if (string.Equals(Path.GetExtension(f), ext, System.StringComparison.OrdinalIgnoreCase))
                    files.Add(f);
            }
            return files;
        }
    }
}
