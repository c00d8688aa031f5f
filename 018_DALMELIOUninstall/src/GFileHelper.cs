/*
 * Static file and folder helpers that wrap each filesystem call in the same retry loop. On any
 * exception the loop sleeps 300 ms and tries again, and after `times` failed attempts (default 5)
 * it rethrows. The composite operations build on the simple ones. FileMove and FileCopy first
 * ensure the target folder through DirectoryCreate, and FileMove clears the target through
 * FileDelete, each with its own retries. DirectoryCopy mirrors a tree by creating every subfolder
 * before copying every file.
 */
using System;
using System.IO;
using System.Threading;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 文件辅助类
    /// </summary>
    public class GFileHelper
    {
        #region 复制文件夹
        /// <summary>
        /// Target paths come from replacing source with dest inside each found path, e.g.
        /// C:\a\x\f.txt becomes D:\b\x\f.txt for source C:\a and dest D:\b. Creating folders first
        /// also copies empty subfolders, and files overwrite existing ones.
        /// </summary>
        public static void DirectoryCopy(string source, string dest)
        {
            DirectoryCreate(dest);
            //先复制文件夹到目标
            var dirs = Directory.GetDirectories(source, "*" , SearchOption.AllDirectories );
            foreach (var d in dirs)
            {
                DirectoryCreate(d.Replace(source, dest));
            }

            var files = Directory.GetFiles(source, "*" , SearchOption.AllDirectories);
            foreach(var f in files)
            {
                FileCopy(f, f.Replace(source, dest));
            }
        }
        #endregion

        #region 文件夹操作
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="source"></param>
        public static void DirectoryCreate(string source, int times = 5)
        {

            while (true)
            {
                try
                {
                    // 目标目录为空，就创建
                    if (!Directory.Exists(source))
                        Directory.CreateDirectory(source);
                    break;
                }
                catch (Exception ex)
                {
                    // Example with times = 5: failures one to four sleep and retry, and the fifth
                    // brings times to 0 and rethrows, so five attempts in all. A times of 0 or
                    // less allows only one.
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="source"></param>
        public static void DirectoryDelete(string source, int times = 5)
        {

            while (true)
            {
                try
                {
                    // 目标目录为空，就删除
                    if (Directory.Exists(source))
                        Directory.Delete(source, true);
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    System.Threading.Thread.Sleep(300);
                }
            }
        }
        #endregion

        #region 文件操作
        /// <summary>
        /// 文件移动
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void FileMove(string source, string dest, int times = 5)
        {
            while (true)
            {
                try
                {
                    // The inner helpers retry on their own, so a failing folder creation can run
                    // up to 5 × 5 attempts.
                    DirectoryCreate(System.IO.Path.GetDirectoryName(dest));
                    // The existing target is removed first because File.Move fails when the
                    // destination file already exists.
                    FileDelete(dest);
                    File.Move(source, dest);
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void FileCopy(string source, string dest, int times = 5)
        {
            while (true)
            {
                try
                {
                    // 创建文件夹
                    DirectoryCreate(System.IO.Path.GetDirectoryName(dest));
                    File.Copy(source, dest, true);
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="source"></param>
        public static void FileDelete(string source, int times = 5)
        {
            while (true)
            {
                try
                {
                    if (File.Exists(source))
                    {
                        File.Delete(source);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="exts"></param>
        public static void FileDelete(string source, params string[] exts)
        {
            // Example: ("C:\a.txt", ".bak", ".log") deletes C:\a.bak and C:\a.log if present, but
            // leaves a.txt itself alone.
            foreach (string str in exts)
            {
                string filename = Path.ChangeExtension(source, str);
                if (File.Exists(filename)) FileDelete(filename);
            }
        }
        #endregion
    }
}
