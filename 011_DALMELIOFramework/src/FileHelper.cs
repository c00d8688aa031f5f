/*
 * File system helpers that retry a directory or file operation after it fails. Each retrying
 * method counts down its times budget, logs the exception and waits 500 ms between attempts, then
 * rethrows once the budget is used up. DirectoryCopy builds on the others: it creates the
 * destination tree first, then copies every file with overwrite, and FileCopy itself makes sure
 * the target folder exists.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 文件助手类
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 复制目录
        /// </summary>
        /// <param name="source">源目录</param>
        /// <param name="dest">目标目录</param>
        public static void DirectoryCopy(string source, string dest)
        {
            DirectoryCreate(dest);

            // Example: source C:\a and dest D:\b map C:\a\x\y.txt to D:\b\x\y.txt, because
            // string.Replace swaps the source text for the dest text inside each full path.
            foreach (string dirPath in Directory.GetDirectories(source, "*",
                SearchOption.AllDirectories))
                DirectoryCreate(dirPath.Replace(source, dest));

            foreach (string newPath in Directory.GetFiles(source, "*",
                SearchOption.AllDirectories))
                FileCopy(newPath, newPath.Replace(source, dest));
        }
        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="source"></param>
        /// <param name="times"></param>
        public static void DirectoryCreate(string source,int times= 5)
        {
            // With the default times of 5 the loop makes at most five attempts: the first four
            // failures are logged with a 500 ms pause each, and the fifth drives times to 0 and is
            // rethrown. A times of 1 or less throws on the first failure.
            while (true) {
                try {
                    // An existing directory counts as success, so calling this on a path that is
                    // already there does nothing.
                    if (!Directory.Exists(source)) {
                        Directory.CreateDirectory(source);
                    }
                    break;
                } catch (Exception ex) {
                    if (--times <= 0)
                    {
                        throw ex ;
                    }
                    else
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        Thread.Sleep(500);
                    }
                }

            }
        }
        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="source"></param>
        /// <param name="times"></param>
        public static void DirectoryDelete(string source,int times= 5)
        {
            while (true) {
                try
                {
                    if (Directory.Exists(source))
                    {
                        // The true argument removes the directory with all its contents; a missing
                        // directory counts as already deleted.
                        Directory.Delete(source, true);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex ;
                    }
                    else
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        Thread.Sleep(500);
                    }
                }
            }
        }
        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        /// <param name="times"></param>
        public static void FileCopy(string source, string dest,int times = 5 )
        {
            while (true) { 
                try
                {
                    // The parent folder is created inside the retry, so a copy into a fresh tree
                    // works; a failure there uses up an attempt of this loop as well as
                    // DirectoryCreate's own.
                    DirectoryCreate(Path.GetDirectoryName(dest));
                    File.Copy(source, dest, true);
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    else
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        Thread.Sleep(500);
                    }
                }


            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="times"></param>
        public static void FileDelete(string source,int times=5)
        {
            while (true) { 
                try
                {
                    // File.Delete does not raise an error for an absent file, so only failures
                    // such as a locked file reach the retry path.
                    File.Delete(source);
                    break;
                }
                catch (Exception ex)
                {
                    if (--times <= 0)
                    {
                        throw ex;
                    }
                    else
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        Thread.Sleep(500);

                    }
                }
            }
        }


    }
}
