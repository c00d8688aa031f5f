/*
 * Runs the startup sequence, add-in discovery, module loading and shutdown. InitGux must run
 * before Init: it loads the add-in tables, creates the GUX logger and sets AppId, while Init hands
 * DicBVRegions to a background module manager and creates ProcessLinker. InitModule then needs
 * ProcessLinker, guxLogger and MainWindowModel, loads the region's assembly and keeps the first
 * matching solution class as RModule. Afterwards it starts the service monitor and runs the
 * environment check. QuitWithoutDelay logs the session length, deletes the registered temp folders
 * and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Unity;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 初始化程序.....
        /// <summary>
        /// Created by InitGuxLogger on the UI thread; every LogAction and GuxLogFrameworkAction
        /// call relies on it already being set.
        /// </summary>
        private static GuxLogger guxLogger;
        /// <summary>
        /// A new GUID per process, so each run is logged as its own session.
        /// </summary>
        private static string SessionId = GuidHelper.GetGuid();
        internal static AutoUpdater Updater = new AutoUpdater();
        internal static Hardware Hardware { get; set; }
        /// <summary>
        /// 初始化等待页面的Model
        /// </summary>
        public static InitWaitingPageModel InitWaitingModel { get; set; } = new InitWaitingPageModel();
        /// <summary>
        /// 初始化打开特定功能的平台
        /// </summary>
        public static void Init(ESolutionSort sort)
        {
            // ESort is set before the debug tools and pages are built, because those read it
            // through ESlnSort.
            ESort = sort;
            ProcessLinker = new ProcessLinkerManager();
            Updater.Start(sort);

            // Bid and tender share the same main page and debug tools, while the viewer gets its
            // own page and only the mode toggle. Any other value throws before module loading is
            // started.
            switch (sort)
            {
                case ESolutionSort.投标:
                    {
                        RegistSlnDebugs();
                        WorkBenchService.Page = new MainPage { DataContext = new MainPageModel() };
                        break;
                    }
                case ESolutionSort.招标:
                    {
                        RegistSlnDebugs();
                        WorkBenchService.Page = new MainPage { DataContext = new MainPageModel() };
                        break;
                    }
                case ESolutionSort.标书查看:
                    {
                        RegistViewerDebugs();
                        WorkBenchService.Page = new ViewerMainPage { DataContext = new ViewerMainPageModel() };
                        break;
                    }
                default:
                    {
                        throw new Exception($"未实现类型标识[{sort.Name()}]");
                    }
            }
            // Runs in the background, and it receives DicBVRegions as filled by LoadAddIns, which
            // InitGux must already have called.
            GTasker.Run(() =>
            {
                GModulesManager.Init(sort, DicBVRegions, ProcessLinker);
            });
        }
        public static void InitGux(ESolutionSort sort)
        {
            ESort = sort;
            LoadAddIns(sort);

            // True only when no loaded region has 启用GUX平台 turned off. An empty DicRegions also
            // gives true, since the count of regions without it is then zero.
            IsGux = DicRegions.Values.Count(p => !p.启用GUX平台) <= 0;

            // Each platform has its own registry key under HKEY_CURRENT_USER and its own product
            // id for the GUX logger.
            string regyColken;
            switch (sort)
            {
                case ESolutionSort.投标:
                    {
                        regyColken = @"Software\AIDSWGT";
                        InitGuxLogger("GUX_PID_TB", "GTB7");
                        break;
                    }
                case ESolutionSort.招标:
                    {
                        regyColken = @"Software\AIDSWGZ";
                        InitGuxLogger("GUX_PID_ZB", "GZB7");
                        break;
                    }
                case ESolutionSort.标书查看:
                    {
                        regyColken = @"Software\AIDSWGV";
                        InitGuxLogger("GUX_PID_VIEWER", "GTB7");
                        break;
                    }
                default:
                    {
                        throw new Exception($"未实现类型标识[{sort.Name()}]");
                    }
            }
            // The key is opened writable and created if it is missing. AppId is generated only the
            // first time, so the same install code is reused on every later start under that
            // Windows user.
            RegistryKey colken = Registry.CurrentUser.OpenSubKey(regyColken, true);
            if (colken == null) colken = Registry.CurrentUser.CreateSubKey(regyColken);
            if (colken.GetValue("AppId") == null) colken.SetValue("AppId", GuidHelper.GetGuid());
            AppId = (string)colken.GetValue("AppId");
            //硬件信息加载
            Hardware = new Hardware();
            Hardware.LoadHardware();

            // Every later GUX log entry carries this install code, so the logger must exist here,
            // which InitGuxLogger above ensures.
            guxLogger.Headers.Add("软件安装码", AppId);
            Dictionary<string, string> guxLogData = new Dictionary<string, string>()
            {
                { "CPU", Hardware.CPU },
                { "内存", Hardware.RAM },
                { "系统", Hardware.OS },
                { "分辨率", Hardware.分辨率 }
            };
            // The start event carries the hardware summary collected just above.
            GuxLogFrameworkAction(FnSort.软件启动, guxLogData);
        }
        /// <summary>
        /// The logger is built on the UI thread with the executable folder's version name and this
        /// process's session id.
        /// </summary>
        public static void InitGuxLogger(string pid, string pname)
        {
            DispatcherHelper.Invoke(() =>
            {
                guxLogger = new GuxLogger();
                guxLogger.Init(pid, pname, AppVers, SessionId);
            });
        }
        public static void LogAction(FnSort fnSort, Dictionary<string, string> datas = null)
        {
            DispatcherHelper.Invoke(() => guxLogger.LogRegionAction((int)fnSort, fnSort.Name(), datas));
        }
        public static void LogAction(int fnCode, string fnName, Dictionary<string, string> datas = null)
        {
            // The check runs on the calling thread before dispatch, so an oversized code throws to
            // the caller and nothing is logged.
            if (fnCode > 99999) throw new G7Exception("功能码fnCode不能超过99999");
            DispatcherHelper.Invoke(() => guxLogger.LogRegionAction(fnCode, fnName, datas));
        }
        public static void GuxLogFrameworkAction(FnSort fnSort, Dictionary<string, string> datas = null)
        {
            DispatcherHelper.Invoke(() => guxLogger.LogComnAction(fnSort, datas));
        }
        /// <summary>
        /// 退出程序
        /// </summary>
        public static void QuitWithoutDelay()
        {
            // Duration is reported in fractional minutes since StartTime; for example 90 seconds
            // of use gives "1.5 分钟".
            GuxLogFrameworkAction(FnSort.软件关闭, new Dictionary<string, string> { { "本次使用时长", $"{(DateTime.Now - StartTime).TotalMinutes} 分钟" } });

            // Cleanup runs before the kill because nothing after Kill executes.
            TryClearTempCache();
            DispatcherHelper.Invoke(() => Process.GetCurrentProcess().Kill());
        }
        /// <summary>
        /// 退出程序
        /// </summary>
        public static void AppKill()
        {
            // Ends the process at once, with no GUX close event and no temp cleanup, unlike
            // QuitWithoutDelay.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 尝试清理临时目录
        /// </summary>
        private static void TryClearTempCache()
        {
            // The inner try keeps one folder that cannot be deleted from stopping the rest; the
            // outer try catches anything thrown while walking the list.
            try
            {
                foreach (var item in TempDirsClearOnQuit)
                {
                    try
                    {
                        GFileHelper.DirectoryDelete(item);
                    }
                    catch (Exception e)
                    {
                        LogError(e);
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }
        #endregion

        #region 加载外部插件
        /// <summary>
        /// 加载所有的附加插件包
        /// </summary>
        public static void LoadAddIns(ESolutionSort sort)
        {
            //调试时拷贝附加插件
            if (IsDebug)
            {
                //地区插件
                var dbAddInRoot = Path.Combine(Directory.GetParent(AppRoot).FullName, "modules", "AddIns");
                // In debug mode, *.json add-in files from the development modules\AddIns folder
                // (under the parent of AppRoot) are copied into ModulesRoot first, so they load
                // like installed ones.
                if (Directory.Exists(dbAddInRoot))
                {
                    foreach (var filePath in Directory.GetFiles(dbAddInRoot, "*.json"))
                    {
                        GFileHelper.FileCopy(filePath, Path.Combine(ModulesRoot, Path.GetFileName(filePath)));
                    }
                }
            }
            //加载地区插件
            AllRegions = new List<GRegion>();
            // All four tables are recreated, so each call replaces the previous results instead of
            // adding to them.
            DicRegions = new Dictionary<string, GRegion>();
            DicBVRegions = new Dictionary<string, GRegion>();
            ObsoleteVers = new Dictionary<string, List<string>>();
            // Sorted by Version, so folders are read in ascending numeric order; for example "7.2"
            // comes before "7.10", unlike plain string order.
            var addInDirs = new SortedDictionary<Version, string>();
            foreach (var aDir in Directory.GetDirectories(ModulesRoot, @"7.*", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    // A folder name that does not parse as a Version, or that repeats an existing
                    // key, throws here and is logged and skipped.
                    addInDirs.Add(new Version(new DirectoryInfo(aDir).Name), aDir);
                }
                catch (Exception e)
                {
                    LogError(e);
                }
            }
            // ModulesRoot itself gets the highest key, so its own json files are read last and
            // take precedence. AppVers maps "7.8.x" to this same version.
            addInDirs.Add(new Version("7.99.99999.99999"), ModulesRoot);
            var orderRegions = new List<GRegion>();
            foreach (var iVers in addInDirs.Keys)
            {
                foreach (var filePath in Directory.GetFiles(addInDirs[iVers], "*.json", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // Each json file becomes one GRegion. A file that does not deserialize or
                        // has no 专业标识 is rejected, and the exception is caught and logged below.
                        var modality = JsonHelper.DeserializeObject<GRegionAddIn>(File.ReadAllText(filePath, Encoding.UTF8));
                        if (modality == null) throw new Exception($"加载插件异常.异常的JSON文件[{Path.GetFileName(filePath)}]");
                        if (string.IsNullOrEmpty(modality.专业标识)) throw new Exception($"加载插件异常.专业标识错[{Path.GetFileName(filePath)}]");

                        var model = new GRegion(modality, sort, Path.GetDirectoryName(filePath), iVers.ToString());
                        AllRegions.Add(model);
                        // Every 专业标识 gets a list, even when nothing is retired. The
                        // retired-version text is stripped of spaces and split on ',' if it
                        // contains one, otherwise on '|'; for example "7.1, 7.2" becomes
                        // ["7.1","7.2"].
                        if (!ObsoleteVers.ContainsKey(model.专业标识)) ObsoleteVers.Add(model.专业标识, new List<string>());
                        if (!string.IsNullOrEmpty(model.停用的历史版本)) ObsoleteVers[model.专业标识].AddRange(model.停用的历史版本.Contains(',') ? model.停用的历史版本.Replace(" ", "").Split(',').ToList() : model.停用的历史版本.Replace(" ", "").Split('|').ToList());
                        orderRegions.Add(model);
                        // AddOrUpdate lets a later file, from a higher version folder, overwrite
                        // an earlier one, so DicRegions ends with the newest definition for each
                        // 专业标识.
                        DicRegions.AddOrUpdate(model.专业标识, model);
                        LogDebug($"加载了插件[{modality.专业标识}：{filePath}]");
                    }
                    catch (Exception e)
                    {
                        // A bad file is always logged but shown only in debug mode, and the loop
                        // moves on to the next file.
                        LogAndShowInDebug(e);
                    }
                }
            }
            // Reversed so that the newest versions come first; since the loop below only adds
            // missing keys, the newest region wins for each key.
            orderRegions.Reverse();
            foreach (var item in orderRegions)
            {
                // When the sort's numeric value is non-zero and the region has a 业务版本, the key is
                // "<专业标识>_<业务版本>", for example "A_X"; otherwise it is the bare 专业标识.
                var key = (int)sort != 0 && !string.IsNullOrEmpty(item.业务版本) ? $"{item.专业标识}_{item.业务版本}" : item.专业标识;
                if (!DicBVRegions.ContainsKey(key)) DicBVRegions.Add(key, item);
            }
        }
        public static string AssemblyRoot { get; internal set; }
        /// <summary>
        /// 初始化模块
        /// </summary>
        /// <param name="region"></param>
        public static void InitModule(GRegion region)
        {
            // A process can host only one region; the same region may be passed again, and then
            // the early return below applies once its module is loaded.
            if (Region != null && Region.专业标识 != region.专业标识) throw new Exception("不支持同时加载多个地区");
            if (string.IsNullOrEmpty(region.模块)) throw new Exception($"[{region.专业标识}]未配置模块，请检查");
            if (!File.Exists(region.模块)) throw new Exception($"未找到[{region.专业标识}]模块，请重新安装");
            // After the path checks, a module that is already loaded makes this call a no-op.
            if (RModule != null) return;
            
            AssemblyRoot = Path.GetDirectoryName(region.模块);
            // The resolver has to be in place before the load so that dependent assemblies are
            // found in the module's own folder through MyResolveEventHandler.
            AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;
            var assm = Assembly.LoadFile(region.模块);
            try
            {
                // Scans public concrete classes, and the first one that derives from SolutionBase
                // and converts to the base class of the current platform becomes the module.
                // Classes that fail the conversion leave module null and the scan continues.
                foreach (Type t in assm.GetExportedTypes())
                {
                    if (t == null || !t.IsClass || !t.IsPublic || t.IsAbstract)
                    {
                        continue;
                    }

                    SolutionBase module = null;
                    var type = typeof(SolutionBase);
                    if (!type.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    switch (ESlnSort)
                    {
                        case "招标":
                            module = Activator.CreateInstance(t) as GZBSolutionBase;
                            break;
                        case "投标":
                            module = Activator.CreateInstance(t) as GTBSolutionBase;
                            break;
                        case "标书查看":
                            module = Activator.CreateInstance(t) as GEBViewerBase;
                            break;
                        default:
                            // This exception is thrown inside the try, so it reaches the caller
                            // wrapped by the catch below.
                            throw new Exception($"不支持的工程类型[{ESlnSort}]");
                    }
                    if (module != null)
                    {
                        module.Region = region;
                        // A region without its own title takes the main window's current title;
                        // MainWindowModel must already be set.
                        if (string.IsNullOrEmpty(region.软件标题)) region.软件标题 = MainWindowModel.Title;
                        RModule = module;
                        DispatcherHelper.Invoke(() => guxLogger.ChangeToRegion(region));

                        // The 64-bit host is picked when the region configures a 64-bit signature
                        // or crypto component; otherwise the 32-bit one is used.
                        ProcessLinker.Signature.RunMode = !string.IsNullOrEmpty(region.签章64) ? 64 : 32;
                        ProcessLinker.Security.RunMode = !string.IsNullOrEmpty(region.加解密64) ? 64 : 32;
                        StartServiceMonitor();
                        // Runs synchronously, so it blocks until the environment check finishes,
                        // and it may end the process.
                        CheckEnvironment();
                        // Only in debug mode, and in the background: a 操作手册 manual in .pdf, .doc
                        // or .docx form is copied from the development modules folder, when
                        // present, so that it ends up beside the module file.
                        GTasker.Run(() =>
                       {
                           if (IsDebug)
                           {
                               var root = Path.Combine(Directory.GetParent(AppRoot).FullName, "modules");
                               var file = Path.Combine(root, Path.GetFileNameWithoutExtension(region.模块), "操作手册.pdf");
                               if (!string.IsNullOrEmpty(file) && File.Exists(file)) GFileHelper.FileCopy(file, Path.Combine(ModulesRoot, Path.ChangeExtension(region.模块, ".pdf")));
                               file = Path.ChangeExtension(file, ".doc");
                               if (!string.IsNullOrEmpty(file) && File.Exists(file)) GFileHelper.FileCopy(file, Path.Combine(ModulesRoot, Path.ChangeExtension(region.模块, ".doc")));
                               file = Path.ChangeExtension(file, ".docx");
                               if (!string.IsNullOrEmpty(file) && File.Exists(file)) GFileHelper.FileCopy(file, Path.Combine(ModulesRoot, Path.ChangeExtension(region.模块, ".docx")));
                           }
                       });
                        //初始化模板环境
                        GTasker.Run(() =>
                        {
                            GSignature.Document("");
                        });
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure during loading is rethrown with a message that depends on the
                // mode; the original exception is kept as the inner exception.
                if (IsDebug) throw new Exception("加载模块异常，需删除“bin\\modules”重新编译", e);
                throw new Exception("加载模块异常，请重新安装", e);
            }
            // Reached when no exported type matched, so the assembly was loaded but no module was
            // set.
            throw new Exception($"未能加载模块[{region.专业标识}]，请检查是否符合规范");
        }
        /// <summary>
        /// 检查软件运行环境
        /// </summary>
        public static void CheckEnvironment()
        {
            try
            {
                // 60 × 60000 = 3,600,000, passed as the timeout of each check client.
                const int _ENVIRONMENT_CHECKTIMEOUT_ = 60 * 60000;
                //检查必备项是否满足
                var results = new List<EnvironmentResult>();
                InitWaitingModel.ResetInit();
                // Each check runs only if the region configures that component, and each result is
                // labelled for the dialog.
                if (!string.IsNullOrEmpty(Region.签章))
                {
                    InitWaitingModel.InitPercent = 25;
                    InitWaitingModel.InitMsg = "正在检查签章...";
                    var ret = ProcessLinker.Signature.NewClient(_ENVIRONMENT_CHECKTIMEOUT_).UseService<IEnvironmentService>().Check_Module_Environment(Region.签章);
                    ret.Name = "签章";
                    ret.Title = "签章检查结果";
                    results.Add(ret);
                }
                if (!string.IsNullOrEmpty(Region.加解密))
                {
                    InitWaitingModel.InitPercent = 35;
                    InitWaitingModel.InitMsg = "正在检查加解密...";
                    var ret = ProcessLinker.Security.NewClient(_ENVIRONMENT_CHECKTIMEOUT_).UseService<IEnvironmentService>().Check_Module_Environment(Region.加解密);
                    ret.Name = "加解密";
                    ret.Title = "加解密检查结果";
                    results.Add(ret);
                }
                InitWaitingModel.InitPercent = 50;
                // The environment dialog is shown on the UI thread only if at least one check
                // failed; passing checks or no checks at all skip it.
                if (System.Linq.Enumerable.Any(results, p => !p.Result))
                {
                    Application.Current.Dispatcher.Invoke(() => GMessageHelper.ShowDialogWithBg(new frmEnvironment(results)));
                }
                InitWaitingModel.InitPercent = 61.8;
                InitWaitingModel.InitMsg = "正在加载数据...";
            }
            catch (Exception e)
            {
                // Any exception during the check, including one from the service calls, is shown
                // to the user and then ends the process.
                LogAndShow(e, "环境检查过程发生异常，软件即将退出");
                QuitWithoutDelay();
                return;
            }
        }
        /// <summary>
        /// Looks for the requested assembly as "&lt;simple name&gt;.dll" in AssemblyRoot. Returning
        /// null leaves resolution to the runtime's other handlers and its default failure.
        /// </summary>
        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            var aName = new AssemblyName(args.Name);
            var aPath = Path.Combine(AssemblyRoot, aName.Name + ".dll");
            if (File.Exists(aPath))
            {
                return Assembly.LoadFrom(aPath);
            }
            return null;
        }
        #endregion
    }
}
