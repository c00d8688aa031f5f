/*
 * Static DotNetZip helpers for checking, reading, extracting and creating zip archives, using the
 * system default encoding for entry names and comments. Extraction skips any entry whose resolved
 * path falls outside the target folder. It also recurses into extracted .zip or .gzbs entries,
 * unpacking each into a sibling folder named after the entry. UnZipFindOneFile walks the same way
 * but stops at the first archive that yields the requested entry. Creation deletes any existing
 * output file first.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Text;

namespace DALMELIO.Core.Util
{
    public class ZipHelper
    {
        /// <summary>
        /// 判断是否是ZIP包
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsZipFile(string fileName)
        {
            // A ZipException counts as not a zip; other exception types are not caught here.
            try
            {
                if (ZipFile.CheckZip(fileName))
                {
                    return true;
                }
            }
            catch (ZipException )
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// 读取zip注释
        /// </summary>
        /// <param name="zipedFile"></param>
        /// <returns></returns>
        public static string ReadZipFileComment(string zipedFile)
        {
            // Returns null when the file is absent or DotNetZip raises a ZipException.
            try
            {
                if (!File.Exists(zipedFile))
                {
                    return null;
                }

                using (var s = new ZipFile(zipedFile, Encoding.Default))
                {
                    return s.Comment;
                }
            }
            catch (ZipException)
            {
                return null;
            }
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="to"></param>
        public static void UnZipFile(string fileName, string to)
        {
            // For a.zip holding inner.zip, inner.zip is written to to\inner.zip and then unpacked
            // into to\inner; the extracted inner archive stays on disk.
            var lastZip = fileName;
            ReadOptions options = new ReadOptions();
            options.Encoding = Encoding.Default;
            using (ZipFile zip = ZipFile.Read(lastZip, options))
            {
                foreach (ZipEntry entry in zip)
                {
                    // An entry such as ..\x.txt resolves outside to and is skipped rather than
                    // extracted.
                    if (!IsEntryInsideFolder(to, entry.FileName))
                    {
                        continue;
                    }
                    entry.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                    // The extension test ignores case; .gzbs files below are opened as zip
                    // archives too.
                    if (Path.GetExtension(entry.FileName).ToLower().Equals(".zip")
                        )
                    {
                        UnZipFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)));
                    }
                    if (Path.GetExtension(entry.FileName).ToLower().Equals(".gzbs")
                      )
                    {
                        UnZipFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)));
                    }
                }
            }
        }


        /// <summary>
        /// 按文件名解压文件，如果文件名不存在则循环每个压缩文件中的文件尝试匹配
        /// </summary>
        /// <param name="zip"></param>
        /// <param name="to"></param>
        /// <param name="filter"></param>
        public static string UnZipFindOneFile(string zip, string to, string filter)
        {
            var lastZip = zip;
            ReadOptions options = new ReadOptions();
            options.Encoding = Encoding.Default;
            using (ZipFile zr = ZipFile.Read(lastZip, options))
            {
                // Looks the entry up by exact name first. When it exists and lies inside the
                // target, only that entry is extracted and its full path returned.
                var findEntry = zr[filter];
                if (findEntry != null && IsEntryInsideFolder(to, findEntry.FileName))
                {
                    findEntry.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                    return Path.Combine(to, findEntry.FileName);
                }
                else
                {
                    // When the name is missing or points outside the target, every entry is
                    // extracted, not only matches. Nested archives are then searched depth first,
                    // and the first non-empty result ends the walk.
                    foreach (ZipEntry entry in zr)
                    {
                        if (!IsEntryInsideFolder(to, entry.FileName))
                        {
                            continue;
                        }
                        entry.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                        if (Path.GetExtension(entry.FileName).ToLower().Equals(".zip")
                         )
                        {
                            var found = UnZipFindOneFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)), filter);
                            if (!string.IsNullOrEmpty(found))
                            {
                                return found;
                            }

                        }
                        if (Path.GetExtension(entry.FileName).ToLower().Equals(".gzbs")
                )
                        {
                            var found = UnZipFindOneFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)), filter);
                            if (!string.IsNullOrEmpty(found))
                            {
                                return found;
                            }

                        }
                    }
                }
            }
            // An empty string means no archive on the walk held filter.
            return "";
        }

        private static bool IsEntryInsideFolder(string folder, string entryName)
        {
            // A null or empty folder means the current directory. The trailing separator stops a
            // sibling such as C:\out2 from passing the prefix test against C:\out.
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 将file压缩成zip文件
        /// </summary>
        /// <param name="fileToZips">待压缩的文件集合</param>
        /// <param name="zipedFile">压缩后的zip文件</param>
        public static void ZipFilesToPath(string[] fileToZips, string zipedFile)
        {
            // Each file is read whole into memory and stored under its name after the last
            // backslash. Folder structure is dropped, so two files with the same name collide.
            if (File.Exists(zipedFile))
            {
                File.Delete(zipedFile);
            }
            using (ZipFile zip = new ZipFile(zipedFile, System.Text.Encoding.Default))
            {
                foreach (var item in fileToZips)
                {
                    using (FileStream fs = new System.IO.FileStream(item, FileMode.Open, FileAccess.Read))
                    {
                        var byData = new byte[fs.Length];
                        fs.Read(byData, 0, byData.Length);
                        string fileName = item.Substring(item.LastIndexOf("\\") + 1);
                        zip.AddEntry(fileName, byData);
                    }
                }
                zip.Save();
            }
        }

        /// <summary>
        /// 将文件夹压缩成zip文件
        /// </summary>
        /// <param name="FileFolder">待压缩的文件夹</param>
        /// <param name="zipedFile">压缩后的zip文件</param>
        /// <param name="Comment">zip注释</param>
        /// <returns>压缩失败返回false 否则返回true</returns>
        public static bool ZipFileFolderToPath(string FileFolder, string zipedFile, string Comment)
        {
            // Any exception is turned into false and discarded.
            try
            {
                if (File.Exists(zipedFile))
                {
                    File.Delete(zipedFile);
                }
                using (ZipFile zip = new ZipFile(zipedFile, System.Text.Encoding.Default))
                {
                    zip.Comment = Comment;
                    // Adds the folder's contents recursively at the archive root.
                    zip.AddDirectory(FileFolder);
                    zip.Save();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 检测Zip包是否正常
        /// </summary>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        public static bool CheckZip(string zipFile)
        {
            // Turns any exception into false, unlike IsZipFile, which catches only ZipException.
            try
            {
              return ZipFile.CheckZip(zipFile);
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
