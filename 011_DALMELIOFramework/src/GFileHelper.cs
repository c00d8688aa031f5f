/*
 * Wraps file and directory operations in retry loops: each mutating helper runs its step, and on
 * an exception logs it, waits 300 ms and tries again until its times counter runs out, then
 * rethrows. Higher-level helpers chain the lower ones, so a move or copy first clears the target's
 * read-only flag, creates the parent directory and deletes the old target, each with its own
 * retries nested inside the caller's. Two static dictionaries keyed by path tie FileSystemWatcher
 * instances to callbacks. SelectAndImportFile lets the user pick a Word, PDF or image file, checks
 * it, and turns it into a PDF at the save path on a background progress task, keeping the original
 * file beside it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 文件操作类，带自动重试机制
    /// </summary>
    public class GFileHelper
    {
        /// <summary>
        /// The limit is in KB, so the default 2 * 1024 is 2048 KB. Messages divide by 1024d to show
        /// it in MB (2), and the image check multiplies by 1024 to compare it with a byte length
        /// (2,097,152).
        /// </summary>
        public static int MaxImageSize { get; set; } = 2 * 1024;//单位kb

        /// <summary>
        /// Replaces dest with source. Directory.Move fails when the target exists, so any existing
        /// dest tree is deleted first.
        /// </summary>
        public static void DirectoryMove(string source, string dest, int times = 5)
        {
            while (true)
            {
                try
                {
                    DirectoryDelete(dest, 5);
                    Directory.Move(source, dest);
                    break;
                }
                catch (Exception ex)
                {
                    // With the default times = 5 the counter drops to 4, 3, 2, 1, 0, giving five
                    // attempts; the fifth failure rethrows. A times of 1 or less rethrows on the
                    // first failure. The same pattern is used by every retry loop in this class.
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }
        /// <summary>
        /// Paths are mapped by replacing the source text with dest: source C:\a and dest D:\b turn
        /// C:\a\x\f.txt into D:\b\x\f.txt. There is no outer retry; each directory and file step
        /// retries on its own.
        /// </summary>
        public static void DirectoryCopy(string source, string dest)
        {
            DirectoryCreate(dest, 5);

            // AllDirectories lists nested folders too, and creating them before the files means
            // empty folders are reproduced in the copy.
            var subDirs = Directory.GetDirectories(source, "*", SearchOption.AllDirectories);
            foreach (string dir in subDirs)
            {
                DirectoryCreate(dir.Replace(source, dest), 5);
            }

            var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                FileCopy(file, file.Replace(source, dest));
            }
        }

        /// <summary>
        /// An existing directory is left as it is, so calling this on a present path succeeds
        /// without any change.
        /// </summary>
        public static void DirectoryCreate(string source, int times = 5)
        {
            while (true)
            {
                try
                {
                    // DirectoryUnLock returns at once for a path that does not exist yet, which is
                    // the usual case here.
                    DirectoryUnLock(source, 5);
                    if (!Directory.Exists(source))
                        Directory.CreateDirectory(source);
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Deletes the whole tree recursively; a directory that is already missing counts as
        /// success and uses no retries.
        /// </summary>
        public static void DirectoryDelete(string source, int times = 5)
        {
            while (true)
            {
                try
                {
                    DirectoryUnLock(source, 5);
                    if (Directory.Exists(source))
                    {
                        Directory.Delete(source, true);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }
        /// <summary>
        /// Closes File Explorer windows showing the given folder. The CLSID is turned into a COM
        /// type and instantiated as SHDocVw.ShellWindows, whose items are enumerated as open shell
        /// windows.
        /// </summary>
        public static void DirectoryClose(string source)
        {
            // LocationURL is a file URL with forward slashes, so C:\a\b becomes C:/a/b before the
            // substring test. Because it is a case-sensitive Contains, C:/a also matches a window
            // open at C:/ab.
            source = source.Replace("\\", "/");
            var shellAppType = Type.GetTypeFromCLSID(new Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39"));

            var shellWindows = (SHDocVw.ShellWindows)Activator.CreateInstance(shellAppType);

            string filename;

            foreach (SHDocVw.InternetExplorer ie in shellWindows)
            {
                // FullName is the path of the window's host program; lowercasing its bare name
                // separates Explorer windows from other hosts in the same collection.
                filename = Path.GetFileNameWithoutExtension(ie.FullName).ToLower();

                if (filename.Equals("explorer") && ie.LocationURL.Contains(source))
                {
                    ie.Quit();
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// A missing directory returns immediately; otherwise the path and retry count go on to
        /// RunLockHunter.
        /// </summary>
        public static void DirectoryUnLock(string source, int times = 5)
        {
            if (!Directory.Exists(source)) return;
            RunLockHunter(source, times);
        }


        /// <summary>
        /// Order matters: the target is unlocked, its folder created and any old file deleted,
        /// because File.Move throws when dest exists. Each inner helper retries up to five times
        /// within every outer attempt.
        /// </summary>
        public static void FileMove(string source, string dest, int times = 5)
        {
            while (true)
            {
                try
                {
                    FileUnLock(dest, 5);
                    DirectoryCreate(Path.GetDirectoryName(dest), 5);
                    FileDelete(dest, 5);
                    File.Move(source, dest);
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }


        /// <summary>
        /// File.Copy with overwrite throws on a read-only target, so FileUnLock clears that flag
        /// first; the parent folder is created so a copy into a new subfolder works.
        /// </summary>
        public static void FileCopy(string source, string dest, int times = 5)
        {
            while (true)
            {
                try
                {
                    FileUnLock(dest, 5);
                    DirectoryCreate(Path.GetDirectoryName(dest), 5);
                    File.Copy(source, dest, true);
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 复制文件，并按源文件的格式命名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void FileCopyFollowSourceExt(string source, string dest)
        {
            // A missing source throws here at once instead of going through FileCopy's five
            // retries.
            if (!File.Exists(source)) throw new Exception($"文件{source}未找到");
            // Keeps dest's folder and name but takes the source's extension: source a.docx and
            // dest out/x.pdf copy to out/x.docx.
            FileCopy(source, Path.ChangeExtension(dest, Path.GetExtension(source)));
        }

        /// <summary>
        /// 复制文件，并按源文件和目标文件唯一匹配的格式命名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void FileCopyWithOneExistExt(string source, string dest,params string[] exts)
        {
            // Only the file name of source is used; its own extension is swapped for each
            // candidate. With exts .doc and .docx, if only f.docx exists it is copied to dest as
            // .docx; if both exist it throws listing them; if neither exists nothing is copied and
            // no error is raised.
            List<string> exists = new List<string>();
            foreach (var ext in exts)
            {
                if (File.Exists(Path.ChangeExtension(source, ext))) exists.Add(ext);
            }
            if (exists.Count > 1)
            {
                throw new Exception($"找到多个文件{Path.GetFileNameWithoutExtension(source)}[{exists.Join("、")}]");
            }
            else if (exists.Count == 1)
            {
                GFileHelper.FileCopy(Path.ChangeExtension(source, exists[0]), Path.ChangeExtension(dest, exists[0]));
            }
        }
        /// <summary>
        /// 判断文件以任一指定格式是否存在
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="exts"></param>
        public static bool FileExists(string filepath, params string[] exts)
        {
            // Returns true on the first extension whose file exists; an empty exts list returns
            // false.
            foreach (var ext in exts)
            {
                if (File.Exists(Path.ChangeExtension(filepath, ext))) return true;
            }
            return false;
        }

        /// <summary>
        /// A missing file counts as success and uses no retries. The read-only flag is cleared
        /// first because File.Delete throws on a read-only file.
        /// </summary>
        public static void FileDelete(string source, int times = 5)
        {
            while (true)
            {
                try
                {
                    if (File.Exists(source))
                    {
                        FileUnLock(source, 5);
                        File.Delete(source);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }

        public static void FileDelete(string source, params string[] exts)
        {
            foreach (var ext in exts)
            {
                var tmpSource = Path.ChangeExtension(source, ext);
                // The single-argument FileDelete call binds to the retrying overload with times =
                // 5, not back to this params overload.
                if (File.Exists(tmpSource))
                    FileDelete(tmpSource);
            }
        }


        /// <summary>
        /// A missing file returns at once; otherwise the read-only flag is cleared before the path
        /// goes on to RunLockHunter.
        /// </summary>
        public static void FileUnLock(string source, int times = 5)
        {
            if (!File.Exists(source)) return;
            RemoveFileReadOnly(source, times);
            RunLockHunter(source, times);
        }

        /// <summary>
        /// Attributes are only touched when the file is read-only, and then setting Normal also
        /// drops flags such as Hidden or Archive.
        /// </summary>
        private static void RemoveFileReadOnly(string source, int times = 5)
        {
            while (true)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(source);
                    if (fileInfo.IsReadOnly)  // 去掉文件只读属性
                    {
                        fileInfo.IsReadOnly = false;
                        fileInfo.Attributes = FileAttributes.Normal;
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if ((--times) <= 0)
                        throw;
                    ServiceManager.LoggerFacade.Error(ex);
                    Thread.Sleep(300);
                }
            }
        }

               

        private static void RunLockHunter(string source, int times = 5)
        {
                      
        }






        /// <summary>
        /// Keyed by the exact string given to FileRegistWatcher; events are looked up by
        /// e.FullPath, so a callback runs only when the registered path is in the same full form
        /// the watcher reports.
        /// </summary>
        private static Dictionary<string, Action> FileWatcherActions = new Dictionary<string, Action>();

        private static Dictionary<string, FileSystemWatcher> FileWatchers = new Dictionary<string, FileSystemWatcher>();


        /// <summary>
        /// The file must already exist. A second registration for the same path is ignored and
        /// keeps the first action. Nothing removes a watcher once added.
        /// </summary>
        public static void FileRegistWatcher(string source, Action action)
        {
            if (!File.Exists(source)) throw new Exception($"文件不存在[{source}]");

            if (!FileWatcherActions.ContainsKey(source))
            {
                // The watcher is kept in FileWatchers so it stays alive, and the action is stored
                // in FileWatcherActions.
                var _watcher = new FileSystemWatcher(Path.GetDirectoryName(source), Path.GetFileName(source));
                _watcher.EnableRaisingEvents = true;
                _watcher.IncludeSubdirectories = false;
                // Created, Changed and Deleted all go to one handler, so the action cannot tell
                // which happened, and renames are not watched. Without a SynchronizingObject the
                // events arrive on thread-pool threads, so the action runs off the UI thread.
                _watcher.Created += FileWatcher_Changed;
                _watcher.Changed += FileWatcher_Changed;
                _watcher.Deleted += FileWatcher_Changed;
                _watcher.Error+= GFileHelper_Error;
                FileWatcherActions.Add(source, action);
                FileWatchers.Add(source, _watcher);
            }
        }

        /// <summary>
        /// Watcher errors are only logged; the watcher is not restarted.
        /// </summary>
        private static void GFileHelper_Error(object sender, ErrorEventArgs e)
        {
            ServiceManager.LogError("文件变化监控异常",e.GetException());
        }

        private static void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // One save often raises several Changed events, so the action may run more than once
            // per edit.
            if(FileWatcherActions.ContainsKey(e.FullPath) && FileWatcherActions[e.FullPath] != null)
            {
                FileWatcherActions[e.FullPath].Invoke();
            }
        }

        /// <summary>
        /// The comparison ignores case and ext must include the dot. A path without an extension
        /// gives an empty string and matches nothing.
        /// </summary>
        private static bool IsExtension(string path, string ext) => Path.GetExtension(path).ToLower() == ext.ToLower();

        public static bool IsDocName(string path) => IsExtension(path, ".doc");

        public static bool IsDocxName(string path) => IsExtension(path, ".docx");

        public static bool IsXlsName(string path) => IsExtension(path, ".xls");

        public static bool IsXlsxName(string path) => IsExtension(path, ".xlsx");

        public static bool IsPDFName(string path) => IsExtension(path, ".pdf");

        public static bool IsImageName(string path) => IsExtension(path, ".png") || IsExtension(path, ".jpg") || IsExtension(path, ".jpeg") || IsExtension(path, ".bmp") || IsExtension(path, ".gif");
       
        /// <summary>
        /// The page numbers returned by PDFHelper are joined into the message; an empty list means
        /// the file passes. MaxImageSize is passed in KB.
        /// </summary>
        public static void CheckImageSizeInPdf(string path)
        {
            var errPages = PDFHelper.FilterImagesBySize(path, MaxImageSize); //页码
            if (errPages.Count > 0) throw new Exception($"文档中第{string.Join("、", errPages)}页的某些图片大小超过{MaxImageSize / 1024d}M，请压缩后再导入！");
        }

        /// <summary>
        /// Adapter that drops the extension argument so callers needing only the success flag can
        /// use the richer overload.
        /// </summary>
        public static void SelectAndImportFile(string savepath, string exts, bool checksign = true, Action<bool> follows = null)
        {
            SelectAndImportFile(savepath, exts, checksign, (succeed, extensionOfSource) => follows?.Invoke(succeed));
        }

        /// <summary>
        /// The folder is created and the dialog shown on the calling thread; a cancelled dialog
        /// returns without calling follows. The checks and conversion run on a ProgressBarTasker
        /// named 导入文件, so a second import started while one is running does nothing.
        /// </summary>
        public static void SelectAndImportFile(string savepath, string exts, bool checksign = true, Action<bool,string> follows = null)
        {
            DirectoryCreate(Path.GetDirectoryName(savepath));

            OpenFileDialog fileDialog = new OpenFileDialog();
            // exts serves as both the label and the pattern, for example *.pdf;*.docx.
            fileDialog.Filter = $"文件({exts})|{exts}";
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (fileDialog.ShowDialog() != true) return;
            var source = fileDialog.FileName;

            var pbar = new ProgressBarTasker("导入文件", 30);
            pbar.StartAsync(() =>
            {
                try
                {
                    bool result = false;
                    try
                    {
                        // The PDF at savepath is closed before any branch writes to that path.
                        DocumentHelper.ClosePDF(savepath);

                        // Word files are checked, converted into a PDF at savepath, the resulting
                        // PDF's images size-checked, and the original copied beside it: source
                        // a.docx with savepath x/y.pdf also leaves x/y.docx.
                        if (IsDocName(source) || IsDocxName(source))
                        {
                            pbar.WorkName = "检查文件";
                            if (IsDocName(source) && !WordHelper.IsDoc(source)) throw new Exception("文件被其他软件占用或者不是有效的doc格式！");
                            if (IsDocxName(source) && !WordHelper.IsDocx(source)) throw new Exception("文件被其他软件占用或者不是有效的docx格式！");
                            
                            pbar.WorkName = "转换文件";
                            WordHelper.WordSaveToPDF(source, savepath, true);
                            
                            pbar.WorkName = "检查文件";
                            CheckImageSizeInPdf(savepath);
                            
                            pbar.WorkName = "导入文件";
                            FileCopy(source, Path.ChangeExtension(savepath, Path.GetExtension(source)));
                        }
                        else if (IsPDFName(source))
                        {
                            pbar.WorkName = "检查文件";
                            // IsPDF rejects files that do not open with full permission. The
                            // signature test runs only when checksign is true, and image sizes are
                            // checked on the source before it is copied to savepath.
                            if (!PDFHelper.IsPDF(source)) throw new Exception("不是有效的PDF文件或者不支持的编码格式！(注：根据电子档案管理要求，不允许导入设置安全性的pdf)");
                            if (checksign && GSignature.GetSealCount(source) > 0) throw new Exception("文件中检测到签章！");
                            CheckImageSizeInPdf(source);
                            
                            pbar.WorkName = "导入文件";
                            FileCopy(source, savepath);
                        }
                        else if (IsImageName(source))
                        {
                            pbar.WorkName = "检查文件";
                            // Compared in bytes: with the default limit, a file over 2,097,152
                            // bytes is rejected before any conversion.
                            if (new FileInfo(source).Length > MaxImageSize * 1024) throw new Exception($"图片大小超过{MaxImageSize / 1024d}M，请压缩后再导入！");

                            try
                            {
                                pbar.WorkName = "导入文件";
                                PDFHelperOfIText7.InsertImgToPdf(source, savepath);
                                FileCopy(source, Path.ChangeExtension(savepath, Path.GetExtension(source)));
                            }
                            catch (Exception ex)
                            {
                                // Any failure while inserting or copying the image is rethrown
                                // with this message, and the original exception is kept as the
                                // inner exception.
                                throw new Exception($"图片已损坏或者格式无法识别！", ex);
                            }
                        }
                        else
                        {
                            throw new Exception($"不支持的文件类型[{Path.GetExtension(source)}]");
                        }
                        // Reached only when every check and copy has succeeded, so a failed import
                        // raises no change notice.
                        GCache.RaiseFileChanged();

                        result = true;
                    }
                    finally
                    {
                        // Runs after both success and failure; result stays false when an
                        // exception was thrown. Dispatcher.Invoke runs follows on the UI thread
                        // and blocks the worker until it returns; the original exception then goes
                        // on to the outer catch.
                        if (follows != null)
                            Application.Current.Dispatcher.Invoke(() => follows.Invoke(result,Path.GetExtension(source)));
                    }
                }
                catch (Exception ex)
                {
                    // Catches import failures and also any exception thrown by follows, logs it
                    // and shows it to the user.
                    ServiceManager.LogAndShow("导入失败", ex);
                }
            }, true);
        }

    }

}
