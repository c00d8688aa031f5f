/*
 * Acts as the static hub the rest of the framework reads for install paths, startup flags, the
 * loaded add-in tables and the active module. All path properties are derived from the executable
 * folder: ExesRoot is that folder, AppRoot is two directory levels above it, and ModulesRoot is
 * AppRoot\modules. The debug flags are read once from AppRoot\setting.ini when the class is first
 * touched. The region tables stay null until LoadAddIns fills them, and Region stays null until
 * InitModule sets RModule. The debug-tool commands and UpdateWorkBench act on
 * SlnService.CurrentSln and Region, so they assume a solution and a module are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Microsoft.Win32;
using Unity;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        /// <summary>
        /// 程序运行目录
        /// </summary>
        public static string ExesRoot { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// 程序版本
        /// </summary>
        public static string AppVers { get { return new DirectoryInfo(ExesRoot).Name.Replace("7.8.x", "7.99.99999.99999"); } }

        /// <summary>
        /// 程序根目录
        /// </summary>
        public static string AppRoot { get { return new DirectoryInfo(ExesRoot).Parent.Parent.FullName; } }

        /// <summary>
        /// 模块根目录
        /// </summary>
        public static string ModulesRoot { get { return Path.Combine(AppRoot, "modules"); } }

        /// <summary>
        /// 是否是实物平台
        /// </summary>
        public static bool IsGux { get; private set; }

        /// <summary>
        /// 是否是调试模式
        /// </summary>
        public static bool IsDebug { get; private set; } = IniHelper.Get(Path.Combine(AppRoot, "setting.ini"), "debug", false);

        /// <summary>
        /// 是否使用vs进行调试启动
        /// </summary>
        public static bool IsStartVsDebug { get; } = IniHelper.Get(Path.Combine(AppRoot, "setting.ini"), "vs_debug", false);

        /// <summary>
        /// 主窗体
        /// </summary>
        public static Window MainWindow { get; set; }

        /// <summary>
        /// 专业的全部附加插件
        /// </summary>
        public static List<GRegion> AllRegions { get; private set; }

        /// <summary>
        /// 专业的本业务版本的附加插件
        /// </summary>
        public static Dictionary<string, GRegion> DicRegions { get; private set; }

        /// <summary>
        /// 专业的本业务版本的附加插件
        /// </summary>
        public static Dictionary<string, GRegion> DicBVRegions { get; private set; }

        /// <summary>
        /// 废弃的细分专业及其细分专业
        /// </summary>
        public static Dictionary<string, List<string>> ObsoleteVers { get; private set; }

        /// <summary>
        /// 程序启动时间
        /// </summary>
        public static DateTime StartTime { get; private set; } = DateTime.Now;

        /// <summary>
        /// 程序实例化标识（判断是否启动过，启动中）
        /// </summary>
        public static string AppId { get; private set; }

        /// <summary>
        /// The string form of ESort; InitModule switches on this text ("招标", "投标", "标书查看") rather
        /// than on the enum value.
        /// </summary>
        public static string ESlnSort { get { return ESort.Name(); } }

        /// <summary>
        /// Set by Init or InitGux before anything else in startup, and read by add-in key building,
        /// debug tools and operation logging.
        /// </summary>
        public static ESolutionSort ESort { get; private set; }

        /// <summary>
        /// 当前的插件包
        /// </summary>
        public static GRegion Region { get { return RModule?.Region; } }

        /// <summary>
        /// 当前的插件
        /// </summary>
        public static SolutionBase RModule { get; set; }

        /// <summary>
        /// 检查进程调度
        /// </summary>
        public static ProcessLinkerManager ProcessLinker { get; set; }

        /// <summary>
        /// 退出时需要删除的临时目录
        /// </summary>
        public static List<string> TempDirsClearOnQuit { get; private set; } = new List<string>();

        /// <summary>
        /// 错误消息计数
        /// </summary>
        public static int ErrorCount { get; private set; } = 0;



        /// <summary>
        /// 主窗体的Model
        /// </summary>
        public static MainWindowPageModel MainWindowModel { get; set; }

        /// <summary>
        /// 更新工作台
        /// </summary>
        public static void UpdateWorkBench()
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so it can be called
            // from background tasks and returns only after the workbench has been refreshed.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Each step has its own try, so a failure while summing errors still lets the
                // workbench Update run; ErrorCount keeps its previous value in that case.
                try
                {
                    ErrorCount = WorkBenchService.SumErrorCount();
                }
                catch (System.Exception e)
                {
                    LogError(e);
                }
                try
                {
                    WorkBenchService.Update();
                }
                catch (System.Exception e)
                {
                    LogError(e);
                }
            });
        }

        /// <summary>
        /// Builds the debug menu for the bid and tender platforms; each tool reads
        /// SlnService.CurrentSln or Region only when clicked, so registering before a solution is
        /// open is fine.
        /// </summary>
        internal static void RegistSlnDebugs()
        {
            // Opens the current solution's working directory in the shell.
            WorkBenchService.DebugTools.Add(new NavTool("临时目录") { Command = new ToolCommand(sender => { Process.Start(SlnService.CurrentSln.WorkDir); }) });
            // Dumps the data cache to DataCache.xml in the user temp folder and opens it with the
            // associated program.
            WorkBenchService.DebugTools.Add(new NavTool("数据缓存") { Command = new ToolCommand(sender => { var p = Path.Combine(System.IO.Path.GetTempPath(), "DataCache.xml"); GCache.SaveTo(p); Process.Start(p); }) });
            WorkBenchService.DebugTools.Add(new NavTool("同步模板")
            {
                Command = new ToolCommand(sender =>
                {
                    var source = Path.Combine(Directory.GetParent(AppRoot).FullName, "template", $@"{Path.GetFileNameWithoutExtension(Region.范本)}");
                    var target = SlnService.CurrentSln.WorkDir;
                    // Folders are created first so that every file copy below has an existing
                    // destination. Target paths are made by replacing the source prefix in each
                    // path, which keeps the relative layout. ".svn" entries are skipped, and so
                    // are files ending in Data.xml, so the solution's own data survives.
                    GFileHelper.DirectoryCreate(target);
                    //先保存所有文件夹路径
                    foreach (string dirPath in Directory.GetDirectories(source, "*", SearchOption.AllDirectories)) { if (!dirPath.Contains(".svn")) GFileHelper.DirectoryCreate(dirPath.Replace(source, target)); }
                    //再保存所有文件路径
                    foreach (string filePath in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) { if (!filePath.Contains(".svn") && !filePath.EndsWith("Data.xml")) GFileHelper.FileCopy(filePath, filePath.Replace(source, target)); }
                    // This message is shown only after every directory and file has been
                    // processed; any exception from the copies escapes the command before it.
                    GMessageHelper.ShowSuccessInfo("同步完成");
                })
            });
            // The initial label "用户模式" matches the label the toggle below gives while IsDebug is
            // true.
            WorkBenchService.DebugTools.Add(new NavTool("用户模式")
            {
                Command = new ToolCommand(sender =>
                {
                    // Flips debug mode at runtime. The label then names the mode that the next
                    // click will switch to, and the workbench is refreshed so that debug-only
                    // content follows the new flag.
                    IsDebug = !IsDebug; sender.Header = IsDebug ? "用户模式" : "调试模式"; UpdateWorkBench();
                })
            });
            WorkBenchService.DebugTools.Add(new NavTool("数据存为模板")
            {
                Command = new ToolCommand(sender =>
                {
                    // Both refusals come before the confirmation prompt, so in answer mode and on
                    // the bid platform the user is never asked and nothing is written.
                    if (SlnService.CurrentSln.IsAnswer)
                    {
                        GMessageHelper.ShowFailInfo("答疑时，不支持数据存为模板");
                        return;
                    }
                    if (ESlnSort == ESolutionSort.投标.Name())
                    {
                        GMessageHelper.ShowFailInfo("投标，暂不支持数据存为模板");
                        return;
                    }
                    // Nothing is written unless the user confirms overwriting the development
                    // Data.xml.
                    if (GMessageHelper.Question("当前工程缓存数据将覆盖开发目录的Data.xml，确定么？"))
                    {
                        var source = SlnService.CurrentSln.WorkDir;
                        var target = Path.Combine(Directory.GetParent(AppRoot).FullName, "template", $@"{Path.GetFileNameWithoutExtension(Region.范本)}"); GFileHelper.DirectoryCreate(target);
                        // Flushes the in-memory data to Data.xml in the working directory first,
                        // so the XML loaded next reflects the current state and not the last save.
                        SlnService.CurrentSln.SaveData();
                        var doc = new XmlDocument();
                        doc.Load(Path.Combine(source, "Data.xml"));
                        // The counter is reset only in the copy written to the template; the
                        // working Data.xml on disk keeps its value. A missing InitedTimes element
                        // is simply left out.
                        var node = doc.DocumentElement.SelectSingleNode("InitedTimes"); if (node != null) node.InnerText = "0";
                        doc.Save(Path.Combine(target, "Data.xml"));
                        GMessageHelper.ShowSuccessInfo("保存完成");
                    }
                })
            });
            // Copies the solution's 示范文本\模板 and 示范文本\范本 trees back into the development template
            // folder. Unlike the data tool above, it is also allowed on the bid platform.
            WorkBenchService.DebugTools.Add(new NavTool("范本存为模板")
            {
                Command = new ToolCommand(sender =>
                {
                    if (SlnService.CurrentSln.IsAnswer)
                    {
                        GMessageHelper.ShowFailInfo("答疑时，不支持范本存为模板");
                        return;
                    }

                    if (GMessageHelper.Question("当前工程范本模板文件将会覆盖开发目录范本模板，确定么？"))
                    {
                        var source = SlnService.CurrentSln.WorkDir;
                        var target = Path.Combine(Directory.GetParent(AppRoot).FullName, "template", $@"{Path.GetFileNameWithoutExtension(Region.范本)}"); GFileHelper.DirectoryCreate(target);
                        // Replacing the source prefix with the target keeps the 示范文本\模板 part of
                        // each path, so the files land in target\示范文本\模板. Files ending in
                        // data.json are not copied.
                        var currentSuggestPath = Path.Combine(source, "示范文本", "模板");
                        if (Directory.Exists(currentSuggestPath))
                        {
                            //先保存所有文件夹路径
                            foreach (string dirPath in Directory.GetDirectories(currentSuggestPath, "*", SearchOption.AllDirectories))
                            { if (!dirPath.Contains(".svn")) GFileHelper.DirectoryCreate(dirPath.Replace(source, target)); }
                            //再保存所有文件路径
                            foreach (string filePath in Directory.GetFiles(currentSuggestPath, "*", SearchOption.AllDirectories))
                            { if (!filePath.Contains(".svn") && !filePath.EndsWith("data.json")) GFileHelper.FileCopy(filePath, filePath.Replace(source, target)); }
                        }
                        // The 范本 tree goes through the same copy. Each of the two subtrees is
                        // copied only if it exists, so a solution that has neither still ends with
                        // the success message.
                        currentSuggestPath = Path.Combine(source, "示范文本", "范本");
                        if (Directory.Exists(currentSuggestPath))
                        {
                            //先保存所有文件夹路径
                            foreach (string dirPath in Directory.GetDirectories(currentSuggestPath, "*", SearchOption.AllDirectories))
                            { if (!dirPath.Contains(".svn")) GFileHelper.DirectoryCreate(dirPath.Replace(source, target)); }
                            //再保存所有文件路径
                            foreach (string filePath in Directory.GetFiles(currentSuggestPath, "*", SearchOption.AllDirectories))
                            { if (!filePath.Contains(".svn") && !filePath.EndsWith("data.json")) GFileHelper.FileCopy(filePath, filePath.Replace(source, target)); }
                        }
                        GMessageHelper.ShowSuccessInfo("保存完成");
                    }
                })
            });
        }

        /// <summary>
        /// The viewer platform gets only the debug/user mode toggle.
        /// </summary>
        internal static void RegistViewerDebugs()
        {
            WorkBenchService.DebugTools.Add(new NavTool("用户模式")
            {
                Command = new ToolCommand(sender =>
                {
                    IsDebug = !IsDebug; sender.Header = IsDebug ? "用户模式" : "调试模式"; UpdateWorkBench();
                })
            });
        }

        /// <summary>
        /// 查找已打开的进程
        /// 已打开的进程一定打开了工程
        /// </summary>
        /// <param name="sln">工程路径</param>
        /// <returns>返回空表示工程未打开</returns>
        public static Process SearchOpenedProcess(string sln)
        {
            // Candidates are all processes with this executable's process name, and the current
            // process is one of them.
            var all_process = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // A process counts as having the solution open when its main window title ends with
            // the given path; the first match wins, and null means no match.
            return all_process?.FirstOrDefault(p => p.MainWindowTitle.EndsWith(sln));
        }
        /// <summary>
        /// 将工程显示在前台
        /// </summary>
        public static void SwitchToProcess(Process process)
        {
            // A null process, as returned by SearchOpenedProcess when nothing matched, makes this
            // a no-op.
            if (process != null)
            {
                IntPtr hWnd = process.MainWindowHandle;
                WinAPIHelper.SwitchToThisWindow(hWnd, true);
            }
        }
    }
}
