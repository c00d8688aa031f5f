using System;
using System.IO;
using System.Text;
using Ionic.Zip;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Zip packages of projects, templates and bid files (DotNetZip). Names and the zip comment (the JSON header of a
    /// project or bid file) are written in GBK, the encoding the readers of the header try first.
    /// </summary>
    public static class ZipHelper
    {
        static Encoding ZipEncoding
        {
            get
            {
                try { return Encoding.GetEncoding(936); }
                catch { return Encoding.UTF8; }
            }
        }

        static ZipFile NewZip(string zipfile)
        {
            var zip = new ZipFile(zipfile, ZipEncoding);
            zip.AlternateEncoding = ZipEncoding;
            zip.AlternateEncodingUsage = ZipOption.Always;
            zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
            return zip;
        }

        static ZipFile ReadZip(string zipfile)
        {
            var zip = ZipFile.Read(zipfile, new ReadOptions { Encoding = ZipEncoding });
            zip.AlternateEncoding = ZipEncoding;
            zip.AlternateEncodingUsage = ZipOption.Always;
            return zip;
        }

        /// <summary>
        /// Packs every file and subfolder of folder (paths relative to it) into zipfile with the comment.
        /// </summary>
        public static void ZipFolder(string folder, string zipfile, string comment)
        {
            if (File.Exists(zipfile)) File.Delete(zipfile);
            var dir = Path.GetDirectoryName(Path.GetFullPath(zipfile));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            using (var zip = NewZip(zipfile))
            {
                zip.AddDirectory(folder, "");
                zip.Comment = comment ?? "";
                zip.Save();
            }
        }

        /// <summary>
        /// Builds a template package from a template folder, with the project header as comment.
        /// </summary>
        public static void ZipTemplate(string folder, string zipfile, string comment)
        {
            ZipFolder(folder, zipfile, comment);
        }

        /// <summary>
        /// Adds (or replaces) one file at the root of an existing package, keeping its comment.
        /// </summary>
        public static void ZipAdd(string file, string zipfile)
        {
            using (var zip = ReadZip(zipfile))
            {
                zip.UpdateFile(file, "");
                zip.Save();
            }
        }

        /// <summary>
        /// Replaces the comment of an existing package.
        /// </summary>
        public static void WriteComment(string zipfile, string comment)
        {
            using (var zip = ReadZip(zipfile))
            {
                zip.Comment = comment ?? "";
                zip.Save();
            }
        }

        /// <summary>
        /// The raw bytes of the package comment, read from the end-of-central-directory record (empty when there is none).
        /// </summary>
        public static byte[] ReadCommentBytes(string zipfile)
        {
            using (var fs = new FileStream(zipfile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int tail = (int)Math.Min(fs.Length, 22 + 0xFFFF);
                var buf = new byte[tail];
                fs.Seek(-tail, SeekOrigin.End);
                int read = 0;
                while (read < tail)
                {
                    int n = fs.Read(buf, read, tail - read);
                    if (n <= 0) break;
                    read += n;
                }
                for (int i = tail - 22; i >= 0; i--)
                {
                    if (buf[i] == 0x50 && buf[i + 1] == 0x4b && buf[i + 2] == 0x05 && buf[i + 3] == 0x06)
                    {
                        int len = buf[i + 20] | (buf[i + 21] << 8);
                        if (i + 22 + len > tail) continue;
                        var comment = new byte[len];
                        Array.Copy(buf, i + 22, comment, 0, len);
                        return comment;
                    }
                }
            }
            throw new Exception("不是有效的压缩文件");
        }

        /// <summary>
        /// Extracts the package into to; with unzipInner, packages inside it (.zip/.gzbs) are extracted into a folder
        /// named after them.
        /// </summary>
        public static void UnZipFile(string zipfile, string to, bool unzipInner = true)
        {
            using (var zip = ReadZip(zipfile))
            {
                foreach (ZipEntry entry in zip)
                {
                    entry.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                    if (unzipInner && IsInnerZip(entry.FileName))
                        UnZipFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)));
                }
            }
        }

        /// <summary>
        /// Extracts the entry named filter and returns its path; when the package lacks it, extracts the package and looks
        /// in each inner package in turn. "" when not found.
        /// </summary>
        public static string UnZipFindOneFile(string zipfile, string to, string filter)
        {
            using (var zip = ReadZip(zipfile))
            {
                var found = zip[filter];
                if (found != null)
                {
                    found.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                    return Path.Combine(to, found.FileName);
                }
                foreach (ZipEntry entry in zip)
                {
                    entry.Extract(to, ExtractExistingFileAction.OverwriteSilently);
                    if (IsInnerZip(entry.FileName))
                    {
                        var inner = UnZipFindOneFile(Path.Combine(to, entry.FileName), Path.Combine(to, Path.GetFileNameWithoutExtension(entry.FileName)), filter);
                        if (!string.IsNullOrEmpty(inner)) return inner;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// True when the file is a readable, undamaged zip package.
        /// </summary>
        public static bool CheckZip(string zipfile)
        {
            try
            {
                return File.Exists(zipfile) && ZipFile.CheckZip(zipfile);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static bool IsInnerZip(string name)
        {
            var ext = Path.GetExtension(name).ToLower();
            return ext == ".zip" || ext == ".gzbs";
        }
    }
}
