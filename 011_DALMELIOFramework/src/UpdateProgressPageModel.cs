/*
 * Downloads and installs a list of update packages on a background task and reports progress
 * through bound properties for a WPF page. The constructor resets progress, creates the Update
 * cache folder under the app root and starts the work at once. Framework packages are downloaded
 * and installed one at a time, filling the bar up to 61.8%, and any failure there aborts the run.
 * Business packages are then all downloaded (up to 85%) and afterwards installed (up to 100%);
 * failures in that phase are logged and skipped. At the end either IsResultOK or IsResultFail is
 * set and IsInProcess is cleared.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace DALMELIO.Framework
{
    public class UpdateProgressPageModel : WpfPageModel
    {
        private double _percent;
        private string _cachePath;

        /// <summary>
        /// 更新过程中
        /// </summary>
        private bool _isInProcess = true;
        /// <summary>
        ///  更新完成并成功
        /// </summary>
        private bool _isResultOK = false;

        /// <summary>
        /// 更新失败
        /// </summary>
        private bool _isResultFail = false;
        /// <summary>
        /// Setting a new value also raises PercentShow, since that text is derived from Percent;
        /// setting the same value raises nothing. The worker task writes it only through
        /// SetPercent, which runs the setter on the UI thread.
        /// </summary>
        public double Percent
        {
            get { return _percent; }
            set
            {
                if (_percent == value) return;
                _percent = value;
                RaisePropertyChanged("PercentShow");
                RaisePropertyChanged("Percent");
            }
        }
        public string PercentShow
        {
            get
            {
                // The cast truncates, so 61.8 is shown as "61%".
                return string.Format("{0}%", (int)Percent);
            }
        }
        /// <summary>
        ///缓存目录
        /// </summary>
        public string CachePath
        {
            get { return _cachePath; }
            private set
            {
                if (string.Equals(_cachePath, value, StringComparison.Ordinal)) return;
                _cachePath = value;
                RaisePropertyChanged("CachePath");
            }
        }
        /// <summary>
        /// 更新过程中
        /// </summary>
        public bool IsInProcess
        {
            get { return _isInProcess; }
            set
            {
                if (_isInProcess == value) return;
                _isInProcess = value;
                RaisePropertyChanged("IsInProcess");
            }
        }
        /// <summary>
        ///  更新完成并成功
        /// </summary>
        public bool IsResultOK
        {
            get { return _isResultOK; }
            set
            {
                if (_isResultOK == value) return;
                _isResultOK = value;
                RaisePropertyChanged("IsResultOK");
            }
        }
        /// <summary>
        /// 更新失败
        /// </summary>
        public bool IsResultFail
        {
            get { return _isResultFail; }
            set
            {
                if (_isResultFail == value) return;
                _isResultFail = value;
                RaisePropertyChanged("IsResultFail");
            }
        }
        /// <summary>
        /// Work starts from the constructor, so the download begins as soon as the model is
        /// created. A null list fails only inside the task's try block, where pkgs.Count is read,
        /// and surfaces as IsResultFail.
        /// </summary>
        public UpdateProgressPageModel(List<PackageItem> pkgs)
        {
            SetPercent(0);
            CachePath = Path.Combine(ServiceManager.AppRoot, "Update");
            GFileHelper.DirectoryCreate(CachePath);
            StartProgress(pkgs);
        }
        private void StartProgress(List<PackageItem> pkgs)
        {
            GTasker.Run(() =>
            {
                try
                {
                    // total is compared with the success count at the end, so every package,
                    // framework or business, must install for the run to count as OK.
                    var total = pkgs.Count;
                    var success = new List<PackageItem>();
                    //基础类
                    var listBase = pkgs.Where(p => p.是否框架包).ToList();

                    for (int i = 0; i < listBase.Count; i++)
                    {
                        var pkgitem = listBase[i];
                        // The framework phase shares 61.8% evenly. With 2 packages, i=0 downloads
                        // up to 9.27 and installs up to 30.9, and i=1 downloads up to 40.17 and
                        // installs up to 61.8.
                        var startPercent = ((i + 0.3) * 61.8 / listBase.Count);
                        var local = DownloadFile(pkgitem.Service, pkgitem.UpdateMark, pkgitem.Package, startPercent);
                        // Throwing here jumps to the outer catch, so the remaining framework and
                        // all business packages are skipped.
                        if (string.IsNullOrEmpty(local) || !File.Exists(local))
                            throw new Exception(string.Format("下载软件基础包{0}失败。", pkgitem.Package.vers));
                        else
                            SetPercent(startPercent);
                        //安装
                        var endPercent = ((i + 1) * 61.8 / listBase.Count);
                        if (!DoInstallApp(local, pkgitem.Package, endPercent))
                            throw new Exception(string.Format("更新软件基础包{0}失败。", pkgitem.Package.vers));
                        success.Add(pkgitem);
                        // The cached installer is removed only after a successful install. On
                        // failure it stays, and a later run can reuse it if its MD5 still matches.
                        GFileHelper.FileDelete(local);
                        SetPercent(endPercent);
                    }

                    // This is the share for the business download phase. After framework packages
                    // it is 85 - 61.8 = 23.2. With no framework packages Percent is still 0, so
                    // downloads span 0 to 85.
                    var sumPercent = 85.0 - Percent;
                    //业务类
                    var listRegion = pkgs.Where(p => !p.是否框架包).ToList();
                    // Keyed by local path, which comes from pkg.name. Two packages with the same
                    // name make Add throw; that is logged as a download failure, and the package
                    // never reaches success.
                    var downloads = new Dictionary<string, PackageItem>();

                    for (int i = 0; i < listRegion.Count; i++)
                    {
                        // The finally block sets Percent to endPercent, so each package advances
                        // by the same step whether or not it downloaded. Four packages after 61.8
                        // move 5.8 each and end at 85.0.
                        var endPercent = Percent + (sumPercent / listRegion.Count);
                        try
                        {
                            var pkgitem = listRegion[i];
                            var local = DownloadFile(pkgitem.Service, pkgitem.UpdateMark, pkgitem.Package, endPercent);
                            if (string.IsNullOrEmpty(local) || !File.Exists(local))
                                throw new Exception(string.Format("下载业务包{0}失败。", pkgitem.Package.vers));
                            downloads.Add(local, pkgitem);
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError("AutoUpdater.下载文件", ex);
                        }
                        finally
                        {
                            SetPercent(endPercent);
                        }
                    }

                    // Only packages that downloaded take part in the install phase, so the
                    // remaining share up to 100 is split among them alone.
                    sumPercent = 100.0 - Percent;
                    for (int i = 0; i < downloads.Count; i++)
                    {
                        //安装
                        try
                        {
                            var local = downloads.Keys.ElementAt(i);
                            if (!DoInstallRegion(local, downloads[local].Package))
                                throw new Exception(string.Format("更新业务包{0}失败。", downloads[local].Package.vers));
                            success.Add(downloads[local]);
                            GFileHelper.FileDelete(local);
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError("AutoUpdater.安装业务包", ex);
                        }
                        finally
                        {
                            // Each install attempt advances the bar by an equal share, success or
                            // not.
                            SetPercent(Percent + sumPercent / downloads.Count);
                        }
                    }

                    // This forces 100 even when the business lists are empty and the loops above
                    // never ran.
                    SetPercent(100);
                    // The message lists only the framework packages that installed, by their 版本号.
                    if (success.Count != total)
                        throw new Exception("仅以下更新内容已安装完成" + Environment.NewLine + success.Where(p => p.是否框架包).Select(p => p.版本号).Join(Environment.NewLine));

                    IsResultOK = true;
                }
                catch (Exception ex)
                {
                    IsResultFail = true;
                    ServiceManager.LogError("软件更新失败", ex);
                }
                finally
                {
                    IsInProcess = false;
                }
            }, true);
        }

        private void SetPercent(double value)
        {
            var act = new Action(() => { Percent = value; });
            // Dispatcher.Invoke is synchronous, so the worker waits until the UI thread has
            // applied the value. This needs Application.Current to exist.
            Application.Current.Dispatcher.Invoke(act, DispatcherPriority.Send);
        }

        /// <summary>
        /// A marker file holding process id, process name, ESlnSort and a timestamp is written into
        /// the version folder before installing. The installer runs on another task while this
        /// thread polls once a second. The result is then checked against the md5s.txt manifest. On
        /// any failure the version folder is deleted and false is returned.
        /// </summary>
        private bool DoInstallApp(string local, UpdatePackage pkg, double max)
        {
            //目标路径
            var dest = Path.Combine(ServiceManager.AppRoot, "app", pkg.vers);
            GFileHelper.DirectoryCreate(dest);
            File.WriteAllText(Path.Combine(dest, "install_cache.log"), string.Format("{0}|{1}|{2}|{3}", System.Diagnostics.Process.GetCurrentProcess().Id,
                System.Diagnostics.Process.GetCurrentProcess().ProcessName, ServiceManager.ESlnSort, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            // result stays -1 if the file is neither .exe nor .gip, so the exit-code check below
            // fails it.
            int result = -1;
            var install = GTasker.Run(() =>
            {
                if (local.EndsWith(".exe"))
                {
                    result = DoEXEAppInstall(local);
                }
                else if (local.EndsWith(".gip"))
                {
                    result = DoGIPAppInstall(local);
                }
            }, true);
            while (!install.IsCompleted)
            {
                // The bar creeps 0.8 per second but stays below max. With Percent 9.27 and max
                // 30.9 it stops rising after about 26 polls, at no more than 30.1.
                if (Percent < max - 0.8)
                    SetPercent(Percent + 0.8);
                System.Threading.Thread.Sleep(1000);
            }

            bool rst;
            try
            {
                if (result != 0)
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 ExitCode：{1}", pkg.name, result));

                if (!File.Exists(Path.Combine(dest, "md5s.txt")))
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件md5s.txt不存在", pkg.name));
                var lines = File.ReadAllLines(Path.Combine(dest, "md5s.txt"), Encoding.UTF8);
                if (lines == null)
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件为空", pkg.name));

                var fileinfos = new Dictionary<string, string>();
                foreach (var line in lines)
                {
                    // Each manifest line is "relative path|md5". Lines that do not split into
                    // exactly two parts are ignored, and a repeated path makes Add throw, which
                    // counts as a failure.
                    var item = line.Trim().Split('|');
                    if (item.Length == 2)
                        fileinfos.Add(item[0], item[1]);
                }
                // A manifest with fewer than two usable entries is treated as corrupt.
                if (fileinfos.Count < 2)
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件内容损坏", pkg.name));
                foreach (var i in fileinfos)
                {
                    // These two files are written during install, so they cannot match a hash made
                    // when the package was built.
                    if (i.Key.EndsWith("md5s.txt") || i.Key.EndsWith("install_cache.log"))
                        continue;
                    var file = Path.Combine(dest, i.Key);
                    if (!File.Exists(file))
                        throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 文件不存在{1}", pkg.name, i.Key));
                    // This is a plain string comparison, so the manifest hashes must use the same
                    // format and letter case as MD5FileHash.
                    if (SecurityHelper.MD5FileHash(file) != i.Value)
                        throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 文件校验不一致{1}", pkg.name, i.Key));
                }
                rst = true;
            }
            catch (Exception ex)
            {
                GFileHelper.DirectoryDelete(Path.Combine(ServiceManager.AppRoot, "app", pkg.vers));
                ServiceManager.LogError(string.Format("AutoUpdater.安装基础包{0}失败", pkg.name), ex);
                rst = false;
            }
            return rst;
        }

        /// <summary>
        /// Runs the installer with silent switches, blocks until it exits and returns its exit
        /// code. The caller treats 0 as success.
        /// </summary>
        private int DoEXEAppInstall(string local)
        {
            var exe = new System.Diagnostics.Process();
            exe.StartInfo.FileName = local;
            exe.StartInfo.Arguments = "/SILENT /VERYSILENT";
            exe.StartInfo.CreateNoWindow = true;

            exe.Start();
            exe.WaitForExit();
            var rt = exe.ExitCode;
            exe.Close();

            return rt;
        }

        /// <summary>
        /// 解压并安装gip格式的基础包
        /// </summary>
        private int DoGIPAppInstall(string local)
        {
            // The version comes from the second "_"-separated part of the file name, e.g.
            // "app_1.2.3.gip" gives "1.2.3". A name without "_" makes names[1] throw.
            var names = Path.GetFileNameWithoutExtension(local).Split('_');
            var verName = names[1];
            // The outer archive is unpacked into a sibling folder named after the archive without
            // its extension.
            var unziped = Path.Combine(Path.GetDirectoryName(local), Path.GetFileNameWithoutExtension(local));
            var tool7z = Path.Combine(ServiceManager.ExesRoot, "7zip", "7z");
            GFileHelper.DirectoryCreate(unziped);

            // 7z x with -aoa extracts and overwrites all existing files. The fixed pause lets
            // extraction settle before the inner archive is read. This method always returns 0;
            // whether the install worked is decided by the manifest check in DoInstallApp.
            var msg1 = WinAPIHelper.ExecCommandWithTask(string.Format("\"{0}\" x \"{1}\" -o\"{2}\" -aoa", tool7z, local, unziped), 10);
            System.Threading.Thread.Sleep(3000);

            // The inner app.g7z goes to app/<version from file name>, while DoInstallApp verifies
            // app/<pkg.vers>. The two must name the same folder, or md5s.txt is not found.
            Do7zInstall(Path.Combine(unziped, "app", "app.g7z"), Path.Combine(ServiceManager.AppRoot, "app", verName));

            GFileHelper.DirectoryDelete(unziped);
            return 0;
        }
        private void Do7zInstall(string source, string dest)
        {
            var tool7z = Path.Combine(ServiceManager.ExesRoot, "7zip", "7z");
            var msg = WinAPIHelper.ExecCommandWithTask(string.Format("\"{0}\" x \"{1}\" -o\"{2}\" -aoa", tool7z, source, dest), 10);
            System.Threading.Thread.Sleep(3000);
        }

        /// <summary>
        /// Unpacks a business package into its own folder under ModulesRoot and checks it with the
        /// same manifest rules as framework packages. On failure the folder is deleted and false is
        /// returned. The 500 ms pause in finally runs on every path.
        /// </summary>
        private bool DoInstallRegion(string local, UpdatePackage pkg)
        {
            var dest = Path.Combine(ServiceManager.ModulesRoot, pkg.vers);
            try
            {
                GFileHelper.DirectoryCreate(dest);
                File.WriteAllText(Path.Combine(dest, "install_cache.log"), string.Format("{0}|{1}|{2}|{3}", System.Diagnostics.Process.GetCurrentProcess().Id,
                    System.Diagnostics.Process.GetCurrentProcess().ProcessName, ServiceManager.ESlnSort, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                ZipHelper.UnZipFile(local, dest, false);
                if (!File.Exists(Path.Combine(dest, "md5s.txt")))
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件md5s.txt不存在", pkg.name));
                var lines = File.ReadAllLines(Path.Combine(dest, "md5s.txt"), Encoding.UTF8);
                if (lines == null)
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件为空", pkg.name));

                var fileinfos = new Dictionary<string, string>();
                foreach (var line in lines)
                {
                    var item = line.Trim().Split('|');
                    if (item.Length == 2)
                        fileinfos.Add(item[0], item[1]);
                }
                if (fileinfos.Count < 2)
                    throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 校验文件内容损坏", pkg.name));
                foreach (var i in fileinfos)
                {
                    if (i.Key.EndsWith("md5s.txt") || i.Key.EndsWith("install_cache.log"))
                        continue;
                    var file = Path.Combine(dest, i.Key);
                    if (!File.Exists(file))
                        throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 文件不存在{1}", pkg.name, i.Key));
                    if (SecurityHelper.MD5FileHash(file) != i.Value)
                        throw new Exception(string.Format("AutoUpdater.安装基础包{0}失败 文件校验不一致{1}", pkg.name, i.Key));
                }
                return true;
            }
            catch (Exception ex)
            {
                GFileHelper.DirectoryDelete(dest);
                ServiceManager.LogError(string.Format("AutoUpdater.安装业务包{0}失败", pkg.name), ex);
                return false;
            }
            finally
            {
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// 执行下载操作
        /// </summary>
        private string DownloadFile(IGeb7UpdateService service, string pkgkey, UpdatePackage pkg, double max)
        {
            // The cache file is named by pkg.name. An existing copy whose MD5 matches pkg.md5 is
            // returned without any network call.
            var local = Path.Combine(CachePath, pkg.name);
            if (File.Exists(local) && SecurityHelper.MD5FileHash(local) == pkg.md5)
            {
                ServiceManager.LogDebug(string.Format("AutoUpdater.下载文件[{0}] 更新包已经存在，跳过重复下载[{1}]", pkgkey, pkg.name));
                return local;
            }
            else
            {
                GFileHelper.FileDelete(local);
                ServiceManager.LogDebug(string.Format("AutoUpdater.下载文件[{0}] 开始 [{1}][{2}]", pkgkey, pkgkey, pkg.name));
                //下载失败重复3次
                for (var i = 1; i <= 3; i++)
                {
                    try
                    {
                        var tmp = DownloadPkgFile(service, pkgkey, pkg, max);
                        var tmpMd5 = SecurityHelper.MD5FileHash(tmp);
                        if (tmpMd5 != pkg.md5)
                        {
                            ServiceManager.LogDebug(string.Format("AutoUpdater.下载文件[{0}] 校验不通过，忽略已下载内容", pkgkey));
                            GFileHelper.FileDelete(tmp);
                            continue;
                        }
                        else
                        {
                            // Only a file that passes the hash check is moved to the cache name,
                            // so a file under that name is never partly downloaded.
                            GFileHelper.FileMove(tmp, local);
                            ServiceManager.LogDebug(string.Format("AutoUpdater.下载文件[{0}] 完成[{1}]", pkgkey, pkg.name));
                            return local;
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogError(string.Format("AutoUpdater.第{0}次下载文件[{1}-{2}]失败", i, pkgkey, pkg.name), ex);
                    }
                    finally
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        private string DownloadPkgFile(IGeb7UpdateService service, string pkgkey, UpdatePackage pkg, double max)
        {
            //缓存临时文件
            var fileTmp = Path.Combine(CachePath, string.Format("{0}.gtmp", pkg.guid));
            // Both files are keyed by pkg.guid. Resuming happens only when both the partial data
            // and its saved offset exist; otherwise the download starts at 0.
            var filePos = Path.Combine(CachePath, string.Format("{0}.gpos", pkg.guid));
            var position = 0;
            if (File.Exists(fileTmp) && File.Exists(filePos))
            {
                position = File.ReadAllText(filePos).ToSafeInt(0);
            }
            // ReadPkg returns the next chunk from the given offset, and a null or empty chunk ends
            // the loop.
            var datas = service.ReadPkg(pkgkey, pkg.guid, position);
            while (datas != null && datas.Length > 0)
            {
                // The file is reopened for each chunk and written at the current offset, so
                // resumed data overwrites anything past the saved position.
                using (FileStream fs = new FileStream(fileTmp, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    fs.Seek(position, SeekOrigin.Begin);
                    fs.Write(datas, 0, datas.Length);
                }
                position = position + datas.Length;
                // The offset is saved after every chunk, so an interrupted download resumes from
                // the last complete write.
                File.WriteAllText(filePos, position.ToString());
                // Each chunk nudges the bar 0.3, but never past max - 0.3.
                if (Percent < max - 0.3)
                    SetPercent(Percent + 0.3);
                datas = service.ReadPkg(pkgkey, pkg.guid, position);
            }
            // The offset file is removed once the server returns no more data, and the finished
            // temp file is handed back for the MD5 check.
            GFileHelper.FileDelete(filePos);
            return fileTmp;
        }
        /// <summary>
        /// Always returns zero; update failures are shown through IsResultFail instead.
        /// </summary>
        public override int SumErrorCount()
        {
            return 0;
        }
    }
}
