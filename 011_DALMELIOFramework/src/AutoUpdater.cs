/*
 * Checks update servers for newer framework and region packages, gathers server notices, and lets
 * the user pick packages to install. Start sets the product mark and runs one check in the
 * background. WaitStarted holds the startup screen until that check stamps LastRun, then starts a
 * thread that rechecks every five minutes. Each check starts one task per region and one per
 * server address, and all of them write into two shared concurrent dictionaries keyed by package
 * name and by region. A global named mutex ending in "Update" marks an update in progress across
 * processes.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.InteropServices;
using DALMELIO.Framework;
using System.Windows;
using System.Diagnostics;
using Hprose.Client;
using System.IO;
using System.Collections.Concurrent;

namespace DALMELIO.Framework
{
    public class AutoUpdater
    {
        /// <summary>
        /// 软件标志
        /// </summary>
        public string Mark { get; private set; }
        /// <summary>
        /// Milliseconds the startup check waits for its region tasks; Start overwrites it from the
        /// ini value, which is given in seconds.
        /// </summary>
        int UPDATE_TASK_TIMEOUT = 30000;

        public DateTime StartTime { get; set; }
        /// <summary>
        /// 上次执行时间
        /// </summary>
        public DateTime LastRun { get; set; } = DateTime.Now.AddDays(-1);
        /// <summary>
        /// 是否已经执行更新
        /// </summary>
        public bool IsUpdated { get; private set; } = false;
        /// <summary>
        /// 独立顶级属性存储文件
        /// </summary>
        public static string setting_ini
        {
            get { return Path.Combine(ServiceManager.AppRoot, "setting.ini"); }
        }

        /// <summary>
        /// Stays null until WaitStarted runs; once it is set, Start throws instead of starting
        /// again.
        /// </summary>
        Thread updater = null;

        /// <summary>
        /// Packages found by the current check, keyed by package file name; CheckUpdateOnce clears
        /// it at the start of each run.
        /// </summary>
        private ConcurrentDictionary<string, PackageItem> pkgstoinstall = new ConcurrentDictionary<string, PackageItem>();
        /// <summary>
        /// Server notices keyed by region mark; nothing here clears it between runs, so a region
        /// keeps the first notice it recorded.
        /// </summary>
        private ConcurrentDictionary<string, string> listmsgs = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 启动更新，应该在进入框架时
        /// </summary>
        public void Start(ESolutionSort sort)
        {
            try
            {
                if (IniHelper.Get(setting_ini, "update_debug", false)) Debugger.Launch();
                // The ini value is in seconds: the default 30 gives 30000 ms.
                UPDATE_TASK_TIMEOUT = IniHelper.Get(setting_ini, "update_task_timeout", 30) * 1000;//读取配置信息
                // Server certificates are accepted only when the handshake reports no policy
                // errors.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 |
       SecurityProtocolType.Tls |
       SecurityProtocolType.Tls11 |
       SecurityProtocolType.Tls12;
                // For 标书查看 the method returns before Mark and StartTime are set, so StartTime
                // keeps its default, which is earlier than LastRun, and WaitStarted does not wait.
                if (sort == ESolutionSort.标书查看) return;
                // This exception is caught below and only logged.
                if (updater != null) throw new Exception("自动更新服务已启动，无需重复启动！");
                // Mark must be set before IsInUpdateProcess because it forms the mutex names; 招标
                // maps to "GZB" and every other sort to "GTB".
                Mark = sort == ESolutionSort.招标 ? "GZB" : "GTB";
                if (IsInUpdateProcess())
                {
                    GMessageHelper.ShowWarningInfo("软件正在更新，暂不能使用，请稍候！");
                    ServiceManager.QuitWithoutDelay();
                }
                else
                {
                    // StartTime is set before the check starts so WaitStarted can tell when the
                    // check has finished, which happens when CheckUpdateOnce sets LastRun in its
                    // finally block.
                    StartTime = DateTime.Now;
                    GTasker.Run(() =>
                    {
                        // The value true marks the startup run: all regions are checked, the wait
                        // is limited by UPDATE_TASK_TIMEOUT, and notices may be shown.
                        CheckUpdateOnce(true);
                    }, true);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }

        /// <summary>
        /// Call this after Start; it loops on the calling UI thread until the startup check has
        /// stamped LastRun, then starts the periodic thread.
        /// </summary>
        public void WaitStarted()
        {
            if (LastRun < StartTime)
            {
                ServiceManager.InitWaitingModel.ResetInit();
                ServiceManager.InitWaitingModel.InitMsg = "正在检查更新...";
                while (LastRun < StartTime)
                {
                    try
                    {
                        // Moves the bar a fiftieth of the remaining gap toward 95 every 300 ms
                        // (for example 45 becomes 46), so it slows down as it nears 95.
                        ServiceManager.InitWaitingModel.InitPercent += ((95 - ServiceManager.InitWaitingModel.InitPercent) / 50);//为了避免界面待机，不断更新状态值
                        // Pumps pending UI messages so the window keeps painting while this loop
                        // holds the thread.
                        DispatcherHelper.DoEvents();
                    }
                    finally { Thread.Sleep(300); }
                }
            }
            // A background thread, so this polling does not keep the process alive on exit.
            updater = new Thread(UpdateThread);
            updater.IsBackground = true;
            updater.Start();
        }
        /// <summary>
        /// Tries to create the update mutex. If the mutex already existed, some holder is running
        /// an update and this returns true. If this call created it, the mutex is released and
        /// closed at once.
        /// </summary>
        public bool IsInUpdateProcess()
        {
            bool createdNew = false;
            System.Threading.Mutex m = new System.Threading.Mutex(true, string.Format(@"Global\{0}Update", Mark), out createdNew);
            if (createdNew)
            {
                m.ReleaseMutex();
            }
            m.Close();
            return !createdNew;
        }
        /// <summary>
        /// 更新线程周期执行
        /// </summary>
        private void UpdateThread()
        {
            try
            {
                // The first periodic check comes five minutes after the thread starts.
                Thread.Sleep(300000);//启动等待5分钟
                while (true)
                {
                    try
                    {
                        try
                        {
                            bool createdNew = false;
                            // Waits on the global mutex named after Mark before each check; if
                            // creating or waiting throws, the error is logged and the loop
                            // continues, still after the one-second pause in finally.
                            System.Threading.Mutex m = new System.Threading.Mutex(true, string.Format(@"Global\{0}", Mark), out createdNew);
                            m.WaitOne();
                        }
                        catch (Exception ex1)
                        {
                            ServiceManager.LogError(ex1);
                            continue;
                        }
                    }
                    finally
                    {
                        Thread.Sleep(1000);//信号等待1s
                    }
                    try
                    {
                        try
                        {
                            // The value false means only regions with 启用升级轮询 are checked, the wait
                            // has no limit, and no notice dialog is shown.
                            CheckUpdateOnce(false);
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError(ex);
                        }
                    }
                    finally
                    {
                        Thread.Sleep(300000);//周期执行5分钟
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }

        /// <summary>
        /// Runs one full check and, when region packages are found, asks the user which to install;
        /// LastRun is stamped in finally on every path, including early returns and errors.
        /// </summary>
        public void CheckUpdateOnce(bool isstart)
        {
            try
            {
                pkgstoinstall.Clear();
                List<Task> tasks = new List<Task>();
                foreach (GRegion region in ServiceManager.DicRegions.Values)//按照地区多线程处理
                {
                    // At startup every region is checked; in periodic runs only regions with
                    // 启用升级轮询 are.
                    if (isstart || region.启用升级轮询)
                    {
                        tasks.Add(new Task(() => DoUpdate(region)));
                        tasks.Last().Start();
                    }
                }
                // Business-version regions are checked only when they carry a 业务版本.
                foreach (GRegion region in ServiceManager.DicBVRegions.Values.Where(p => !string.IsNullOrEmpty(p.业务版本)))//按照地区多线程处理
                {
                    if (isstart || region.启用升级轮询)
                    {
                        tasks.Add(new Task(() => DoUpdate(region)));
                        tasks.Last().Start();
                    }
                }
                // At startup the wait gives up after UPDATE_TASK_TIMEOUT, so tasks still running
                // may add packages after the code below has read the dictionary.
                if (!isstart) Task.WaitAll(tasks.ToArray()); else Task.WaitAll(tasks.ToArray(), UPDATE_TASK_TIMEOUT);
                // When only framework packages were found, nothing is offered for install; the
                // startup run shows the gathered notices instead.
                if (pkgstoinstall.Values.Count(p => !p.是否框架包) <= 0)//没有业务更新包时，只弹出通知
                {
                    if (isstart && listmsgs.Count > 0) Application.Current.Dispatcher.Invoke(() => { return GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new MessagePageModel(listmsgs.Values.ToList()))); });
                    return;
                }
                bool createdNew = false;
                // Held while the dialogs are open so IsInUpdateProcess in another starting
                // instance sees an update in progress; if the mutex already exists, this run shows
                // nothing.
                System.Threading.Mutex m = new System.Threading.Mutex(true, string.Format(@"Global\{0}Update", Mark), out createdNew);
                if (createdNew)
                {
                    try
                    {
                        // Sorted by ascending version; a 版本号 that Version cannot parse throws and
                        // ends the run through the outer catch.
                        SelectUpdatePageModel askpagemodel = new SelectUpdatePageModel(pkgstoinstall.Values.OrderBy(p => new Version(p.版本号)).ToList());
                        // A false dialog result cancels the update.
                        if (!Application.Current.Dispatcher.Invoke(() => { return GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(askpagemodel)); })) return;
                        // Reads from 全部更新列表, which also holds the framework packages the dialog
                        // does not list, so those are installed whenever their own 选择状态 is set.
                        List<PackageItem> selectedpkgs = new List<PackageItem>(askpagemodel.全部更新列表.Where(p => p.选择状态));
                        if (selectedpkgs.Count <= 0) return;
                        Application.Current.Dispatcher.Invoke(() => { return GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new UpdateProgressPageModel(selectedpkgs))); });
                    }
                    finally
                    {
                        m.ReleaseMutex();
                        m.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
            finally
            {
                LastRun = System.DateTime.Now;
            }
        }
        /// <summary>
        /// 处理更新作业
        /// </summary>
        private void DoUpdate(GRegion region)
        {
            try
            {
                // A region without addresses is logged and skipped through the catch below.
                if (string.IsNullOrEmpty(region.升级地址)) throw new Exception(string.Format("{0}升级地址为空，跳过更新检查。", region.专业标识));
                List<Task> tasks = new List<Task>();
                // Addresses are split on commas if any comma is present, otherwise on '|': "a|b"
                // gives "a" and "b", while "a,b|c" gives "a" and "b|c".
                List<string> urls = region.升级地址.Contains(',') ? region.升级地址.Split(',').ToList() : region.升级地址.Split('|').ToList();
                foreach (string url in urls)
                {
                    if (string.IsNullOrWhiteSpace(url)) continue;
                    tasks.Add(new Task(() =>
                    {
                        try
                        {
                            // Each address gets its own client, with a 3 s call timeout and 5 s to
                            // reach the service.
                            var client = new HproseHttpClient(url.Trim()) { KeepAlive = true, Timeout = 3000 };
                            if (!client.WaitService(5000)) throw new Exception(string.Format("未能连接到升级服务[{0}]，跳过更新检查。", url));
                            IGeb7UpdateService service = client.UseService<IGeb7UpdateService>();
                            ServiceManager.LogDebug(string.Format("AutoUpdater.服务地址[{0}][{1}]", region.专业标识, url));
                            if (service == null) throw new Exception(string.Format("未能创建升级服务[{0}]，跳过更新检查。", url));
                            // The checks run in order against the same server; a throw in one
                            // skips the rest for that address only.
                            CheckAndUpdateApp(service, url, pkgstoinstall);//处理升级框架
                            CheckAndUpdateRegion(service, region, url, pkgstoinstall);//处理专业升级
                            CheckRegionTask(service, region, url, listmsgs);//处理消息通知
                            // Business-version packages are checked only for 投标.
                            if (ServiceManager.ESort == ESolutionSort.投标 && !string.IsNullOrEmpty(region.业务版本)) CheckAndUpdateRegionByBusinessVers(service, region.专业标识, region.业务版本, region.当前版本, url, pkgstoinstall);//处理升级到指定业务版本
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LogError(string.Format("AutoUpdater.更新作业异常[{0}][{1}]", region.专业标识, url), ex);
                        }
                    }));
                    tasks.Last().Start();
                }
                // The region's work ends only after every address has answered or failed.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(string.Format("AutoUpdater.更新异常[{0}]", region.专业标识), ex);
            }
        }
        /// <summary>
        /// 检查主程序GZB/GTB更新情况，生成待更新列表
        /// </summary>
        private void CheckAndUpdateApp(IGeb7UpdateService service, string servermark, ConcurrentDictionary<string, PackageItem> pkgs)
        {
            // The key is, for example, "GTB_App", checked against the running framework version.
            string pkgkey = string.Format(@"{0}_App", Mark);
            UpdatePackage pkg = GetUpdatePkg(service, pkgkey, ServiceManager.AppVers, servermark);
            if (pkg != null)
            {
                // Packages whose version starts with this prefix are ignored.
                if (pkg.vers.StartsWith("7.8.3")) return;
                // A folder named after the version under app means that version is already
                // installed.
                string updatefolder = Path.Combine(ServiceManager.AppRoot, "app", string.Format("{0}", pkg.vers));
                if (Directory.Exists(updatefolder))
                {
                    ServiceManager.LogDebug(string.Format("AutoUpdater.检查本地[{0}][{1}] 版本[{2}]更新包已经安装，跳过更新", pkgkey, servermark, pkg.vers));
                    return;
                }
                else if (!pkgs.ContainsKey(pkg.name)) pkgs.TryAdd(pkg.name, new PackageItem(pkgkey, pkg, service, true));//app框架更新
            }
        }
        /// <summary>
        /// 检查并处理服务器端通知
        /// </summary>
        private void CheckRegionTask(IGeb7UpdateService service, GRegion region, string servermark, ConcurrentDictionary<string, string> msgs)
        {
            string pkgkey = string.Format(@"{0}_{1}", Mark, region.专业标识);//地区标识
            ServiceManager.LogDebug(string.Format("AutoUpdater.检查通知[{0}][{1}] 开始", pkgkey, servermark));
            // The hardware description is sent as JSON along with the region key.
            Tasker tasker = service.CheckNewTask(pkgkey, JsonHelper.SerializeObject(ServiceManager.Hardware));
            ServiceManager.LogDebug(string.Format("AutoUpdater.检查通知[{0}][{1}] 完成，通知包为 [{2}]", pkgkey, servermark, JsonHelper.SerializeObject(tasker)));
            // A null result means no notice; for each region the first stored notice is kept.
            if (tasker != null && !msgs.ContainsKey(region.专业标识)) msgs.TryAdd(region.专业标识, tasker.msg);
        }
        private void CheckAndUpdateRegion(IGeb7UpdateService service, GRegion region, string servermark, ConcurrentDictionary<string, PackageItem> pkgs)
        {
            // Same flow as CheckAndUpdateApp, but keyed per region, checked against the region's
            // 当前版本, with installed versions looked up under ModulesRoot.
            string pkgkey = string.Format(@"{0}_{1}", Mark, region.专业标识);
            UpdatePackage pkg = GetUpdatePkg(service, pkgkey, region.当前版本, servermark);
            if (pkg != null)
            {
                if (pkg.vers.StartsWith("7.8.3")) return;
                string updatefolder = Path.Combine(ServiceManager.ModulesRoot, string.Format("{0}", pkg.vers));
                if (Directory.Exists(updatefolder))
                {
                    ServiceManager.LogDebug(string.Format("AutoUpdater.检查本地[{0}][{1}] 版本[{2}]更新包已经安装，跳过更新", pkgkey, servermark, pkg.vers));
                    return;
                }
                else if (!pkgs.ContainsKey(pkg.name)) pkgs.TryAdd(pkg.name, new PackageItem(pkgkey, pkg, service, false));
            }
        }

        /// <summary>
        /// 根据商务版本检测地区程序和框架程序的更新情况
        /// </summary>
        private void CheckAndUpdateRegionByBusinessVers(IGeb7UpdateService service, string regionkey, string businessvers, string currentvers, string servermark, ConcurrentDictionary<string, PackageItem> pkgs)
        {
            // The key joins Mark, the region and the business version with "_BV_", for example
            // "GTB_R_BV_B".
            string pkgkey = string.Format(@"{0}_{1}_BV_{2}", Mark, regionkey, businessvers);
            UpdatePackage pkg = GetUpdatePkg(service, pkgkey, currentvers, servermark);//获取最新的升级版本
            if (pkg != null)
            {
                if (pkg.vers.StartsWith("7.8.3")) return;
                string updatefolder = Path.Combine(ServiceManager.ModulesRoot, string.Format("{0}", pkg.vers));
                if (Directory.Exists(updatefolder))
                {
                    ServiceManager.LogDebug(string.Format("UpdateToVersion.检查本地[{0}][{1}] 版本[{2}]更新包已经安装，跳过更新", pkgkey, servermark, pkg.vers));
                    return;
                }
                else
                {
                    // When a business package is needed, the framework is checked too, so both are
                    // queued together.
                    CheckAndUpdateApp(service, servermark, pkgs);
                    if (!pkgs.ContainsKey(pkg.name)) pkgs.TryAdd(pkg.name, new PackageItem(pkgkey, pkg, service, false));
                }
            }
        }

        /// <summary>
        /// Returns the server's answer unchanged; callers treat null as meaning there is no newer
        /// package. Both the request and the reply are logged at debug level.
        /// </summary>
        private UpdatePackage GetUpdatePkg(IGeb7UpdateService service, string pkgkey, string vers, string servermark)
        {
            ServiceManager.LogDebug(string.Format("AutoUpdater.检查更新[{0}：{1}][{2}] 开始", pkgkey, vers, servermark));
            UpdatePackage pkg = service.CheckNewPkg(pkgkey, vers, JsonHelper.SerializeObject(ServiceManager.Hardware));
            ServiceManager.LogDebug(string.Format("AutoUpdater.检查更新[{0}：{1}][{2}] 完成，更新包为 [{3}]", pkgkey, vers, servermark, JsonHelper.SerializeObject(pkg)));
            return pkg;
        }

        public void DownloadRegionBusinessPackage(string url, string regionkey, string businessvers)
        {
            ConcurrentDictionary<string, PackageItem> pkgs = new ConcurrentDictionary<string, PackageItem>();
            List<string> urls = url.Contains(',') ? url.Split(',').ToList() : url.Split('|').ToList();
            foreach (string item in urls)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;
                    var client = new HproseHttpClient(item) { KeepAlive = true, Timeout = 3000 };
                    if (!client.WaitService(5000)) throw new Exception(string.Format("未能连接到升级服务[{0}]，跳过更新检查。", item));
                    IGeb7UpdateService service = client.UseService<IGeb7UpdateService>();
                    ServiceManager.LogDebug(string.Format("UpdateToVersion.服务地址[{0}]", item));
                    if (service == null) throw new Exception(string.Format("未能创建升级服务[{0}]，跳过更新检查。", item));
                    CheckAndUpdateRegionByBusinessVers(service, regionkey, businessvers, "7.8.0.0", item, pkgs);
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(string.Format("UpdateToVersion.更新作业异常[{0}][{1}]", businessvers, item), ex);
                }
            }
            // Throws when no server offered a region package, even if a framework package was
            // found.
            if (!(pkgs.Values.Count(p => !p.是否框架包) > 0)) throw new Exception(string.Format("未能下载{0}版本业务包，请联系运维人员。", businessvers));
            // Every found package, framework included, goes straight to the progress dialog
            // without a selection step.
            Application.Current.Dispatcher.Invoke(() => { return GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new UpdateProgressPageModel(pkgs.Values.ToList()))); });
        }
    }

    internal class Hardware
    {
        public string AppId { get; set; }
        public string CPU { get; set; }
        public string RAM { get; set; }
        public string DISK { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string 分辨率 { get; set; }
        public string MAC地址 { get; set; }
        public string 计算机名称 { get; set; }
        public string 硬盘硬件编码 { get; set; }
        public Hardware()
        {
            var rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // AppId holds the MD5 hash of the sort and the app id joined by "_", not the raw id.
            AppId = SecurityHelper.MD5StringHash(string.Format("{0}_{1}", ServiceManager.ESlnSort, ServiceManager.AppId));
            OSVersion = System.Environment.OSVersion.VersionString;
            // Only the primary screen is measured, for example "1920X1080".
            分辨率 = string.Format("{0}X{1}", rect.Width, rect.Height);
        }
        /// <summary>
        /// The fields filled here stay null until this method is called.
        /// </summary>
        public void LoadHardware()
        {
            HardwareAtom hardware = new HardwareAtom();
            OS = hardware.WindowsCaption();
            CPU = hardware.CPUCaption();
            DISK = hardware.DiskNameStr();
            MAC地址 = hardware.MacStr(true);
            计算机名称 = hardware.ComputerName();
            硬盘硬件编码 = hardware.DiskIDStr();
            // Bytes are converted to GB and rounded up: 8589934592 bytes gives "8 GB", and 8.5 GB
            // gives "9 GB".
            RAM = string.Format("{0} GB", Math.Ceiling(hardware.MemorySize().ToSafeInt64() / 1024d / 1024d / 1024d));
        }
    }
}
