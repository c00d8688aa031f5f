/*
 * Wires the shared workbench service into the main window. The constructor picks the first pad
 * from the launch arguments and reads an optional "-l" log level from the command line. It also
 * attaches the New, Open, GoToQB, Save and SaveAs commands, whose can-execute checks read the
 * current solution service. Selecting a node in the navigation tree swaps the active workbench pad
 * and refreshes the hotline, QQ and manual-button info from the solution's RegionConfig JSON.
 * ContentRendered carries out the launch task stored by InitAppArgs, and Closing saves the
 * solution and releases its services.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using DALMELIO.Core;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls.MessageBox;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALMELIO.Core.Util;
using System.Threading.Tasks;

namespace DALMELIO
{
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Raw launch arguments from OptionsService. MainFrom_ContentRendered reads Args[0]
        /// whenever AppArgs is set, and InitAppArgs only sets AppArgs when Args is non-empty.
        /// </summary>
        private string[] Args;
        /// <summary>
        /// Parsed launch action. It stays null when there are no launch arguments or when the first
        /// one is neither "-app" nor an existing file.
        /// </summary>
        private CArgs AppArgs;

        /// <summary>
        /// The shared workbench service from GEB7ServiceManager, used as the DataContext and as the
        /// holder of every command below.
        /// </summary>
        private readonly GEB7WorkBenchService viewModel;

        public MainWindow()
        {
            viewModel = GEB7ServiceManager.WorkBenchService;

            InitializeComponent();
            // InitAppArgs runs after InitializeComponent because it may change WindowState, and it
            // must run before ContentRendered, which reads Args and AppArgs.
            InitAppArgs();
            Activated += MainWindow_Activated;

            //设置本程序界面上的控件文字的语言环境
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
            
            DataContext = viewModel;

            // On every pad change, a tree node whose Uri no longer matches the new active pad's
            // Tag is deselected, so the tree shows no stale selection; WorkPads is then cleared
            // each time.
            viewModel.OnWorkbenchPadChange = () =>
            {
                if (NavArea.SelectedItem is NavNode node && viewModel.ActiveWorkbenchPad != null && (viewModel.ActiveWorkbenchPad as UserControl).Tag as string != node.Uri)
                {
                    node.IsSelected = false;
                }
                GEB7ServiceManager.WorkBenchService.WorkPads.Clear();
            };


            var args = Environment.GetCommandLineArgs();
            // Scanned only when there are more than two arguments. For "app.exe -l 3" the length
            // is 3, level becomes "3" and G_LogLevel becomes (LogLevel)3; non-numeric values or
            // values outside 0..6 leave the level unchanged.
            if (args.Length > 2)
            {
                var level = string.Empty;
                for (var i = 0; i < args.Length; i++)
                {
                    // The first "-l" or "-L" that has a following value wins.
                    if ((args[i] == "-l" || args[i] == "-L") && (i + 1) < args.Length)
                    {
                        level = args[i + 1];
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(level))
                {
                    int i;
                    if (int.TryParse(level, out i) && i >= 0 && i <= 6)
                    {
                        GEB7LoggingService.G_LogLevel = (LogLevel)i;
                    }
                }
            }
            // The save and close of the current solution are queued on the dispatcher, so they run
            // after this handler returns. By then ModelWorkbenchPad already holds the new tender
            // or bid pad, chosen from SlnType before the close.
            viewModel.NewHandler = new RelayCommand(sender =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GEB7ServiceManager.SlnService.SaveSln();
                    GEB7ServiceManager.SlnService?.OnSlnClosed(null, null);
                }));
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                {
                    viewModel.ModelWorkbenchPad = new Solution.NewTenderSolution1();
                }
                else
                {
                    viewModel.ModelWorkbenchPad = new Solution.NewBidSolution();
                }
            },()=> {
                // Enabled when no pad is active; disabled only while the new-solution pad that
                // matches SlnType is already showing.
                if (viewModel.ActiveWorkbenchPad == null)
                {
                    return true;
                }
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                {
                    if (viewModel.ActiveWorkbenchPad.GetType() == typeof(Solution.NewTenderSolution1))
                    {
                        return false;
                    }
                }
                else
                {
                    if (viewModel.ActiveWorkbenchPad.GetType() == typeof(Solution.NewBidSolution))
                    {
                        return false;
                    }
                }
                return true;
            });

            // Sets ActiveWorkbenchPad directly, unlike New, which sets ModelWorkbenchPad; the
            // command is disabled while an OpenSolution pad is active.
            viewModel.OpenHandler = new RelayCommand(sender => { viewModel.ActiveWorkbenchPad = new Solution.OpenSolution(); },()=> {
                if (viewModel.ActiveWorkbenchPad != null && viewModel.ActiveWorkbenchPad.GetType() == typeof(Solution.OpenSolution))
                {
                    return false;
                }
                return true;
            });


            // Opens the product page in the browser registered under http\shell\open\command,
            // falling back to explorer.exe and then to a plain shell start; every exception is
            // swallowed.
            viewModel.GoToQBHandler = new RelayCommand(sender =>
            {
                var url = "https://www.vendor.example/product/314.html";
                try
                {
                    var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("http\\shell\\open\\command\\");
                    if (key != null)
                    {
                        // The command value starts with a quote. For "\"C:\B\b.exe\" %1", ".exe"
                        // is found at index 7 and Substring(1, 10) gives C:\B\b.exe; an upper-case
                        // ".EXE" is tried when the lower-case search fails.
                        var cmd = key.GetValue("").ToString();
                        var thisImageIndex = cmd.IndexOf(".exe", StringComparison.Ordinal); //先获得浏览器路径字符串中.exe在串中的位置
                        if (thisImageIndex == -1)
                        {
                            thisImageIndex = cmd.IndexOf(".EXE", StringComparison.Ordinal);
                        }
                        //获取控制面板中的浏览器程序，传递确定文件完整路径的字符串变量
                        if (Process.Start(cmd.Substring(1, thisImageIndex + 3), url) == null)
                        {
                            //返回null说明启动指定浏览器不成功，再次尝试用资源管理器打开
                            if (Process.Start("explorer.exe", url) == null)
                            {
                                //返回null说明启动指定浏览器不成功，再次尝试用资源管理器打开
                                Process.Start(url);
                            }
                        }
                    }
                    else {
                        if (Process.Start("explorer.exe", url) == null)
                        {
                            //返回null说明启动指定浏览器不成功，再次尝试用资源管理器打开
                            Process.Start(url);
                        }
                    }
                }
                catch
                {
                }
            },()=> {
                // GoToQB, Save and SaveAs are all enabled only once the current solution reports
                // IsInitialization.
                return GEB7ServiceManager.SlnService.CurrentSln.IsInitialization;
            });


            viewModel.SaveHandler = new RelayCommand(sender =>
            {
                GEB7ServiceManager.SlnService.SaveSln();
                MessageInfo.ShowSuccessInfo("保存成功！");


            },()=> {
                return GEB7ServiceManager.SlnService.CurrentSln.IsInitialization;
            });

            // The extension depends on two settings: IsGovernmentProcurement equal to "是" selects
            // the GPB7 pair and anything else the GEB7 pair; bid (投标) solutions get GPT7/GTB7 and
            // all others GPZ7/GZB7.
            viewModel.SaveAsHandler = new RelayCommand(sender =>
            {
                var dialog = new SaveFileDialog();
                var GP = GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement;
                string filter = string.Empty;
                if ("是".Equals(GP))
                {
                    filter = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标
                            ? "GPB7工程|*.GPT7"
                            : "GPB7工程|*.GPZ7";
                }
                else
                {
                    filter = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标
                        ? "GEB7工程|*.GTB7"
                        : "GEB7工程|*.GZB7";
                }
                dialog.Filter = filter;
                var isok = dialog.ShowDialog();
                if (isok == true)
                {
                    // Any existing file at the chosen path is deleted first, so SaveAs always
                    // writes to a path with no file on it.
                    if (File.Exists(dialog.FileName))
                    {
                        File.Delete(dialog.FileName);
                    }

                    GEB7ServiceManager.SlnService.CurrentSln.SaveAs(dialog.FileName);
                }


            }, ()=> {
                return GEB7ServiceManager.SlnService.CurrentSln.IsInitialization;
            });


        }

        /// <summary>
        ///     从外面传进来的参数
        /// </summary>
        private void InitAppArgs()
        {
            // StartUp is the default pad; it is replaced below only when the arguments name a
            // known task.
            viewModel.ModelWorkbenchPad = new StartUp();

            Args = GEB7ServiceManager.OptionsService.options.InputArgs;
            if (Args != null && Args.Length > 0)
            {
                // "-app" means Args[1] holds the encoded CArgs, which CArgs.FromArg parses; the
                // window starts minimized.
                if (Args[0] == "-app")
                {
                    WindowState = WindowState.Minimized;
                    AppArgs = CArgs.FromArg(Args[1]);
                }
                else if (File.Exists(Args[0]))
                {
                    // A first argument that names an existing file is treated as a double-click
                    // open, with the app version taken from that file by LaunchHelper.AppVers.
                    var t = new ArgsTask
                    {
                        Task = "双击打开",
                        SlnPath = Args[0],
                        AppVers = LaunchHelper.AppVers(Args[0])
                    };
                    AppArgs = new CArgs { act = t };
                }

                if (AppArgs?.act == null)
                {
                    return;
                }

                // Only the first pad is chosen here. "双击打开" and unknown tasks keep StartUp, and
                // the file is actually opened later in MainFrom_ContentRendered through
                // LaunchHelper.ExecuteByVers.
                switch (AppArgs.act.Task)
                {
                    case "新建招标":
                        viewModel.ModelWorkbenchPad = new Solution.NewTenderSolution1();
                        break;
                    case "新建投标":
                        viewModel.ModelWorkbenchPad = new Solution.NewBidSolution();
                        break;
                    case "打开":
                        viewModel.ModelWorkbenchPad = new Solution.OpenSolution();
                        break;
                    case "双击打开":
                        //App需要确保加载完这些工序AddIn后,才能真正打开招标或者投标工程
                        viewModel.ModelWorkbenchPad = new StartUp();
                        break;
                    default:
                        viewModel.ModelWorkbenchPad = new StartUp();
                        break;
                }

            }
        }

        /// <summary>
        /// Activation is forwarded to the solution service; failures are logged only, so activation
        /// never shows an error.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                GEB7ServiceManager.SlnService.WindowActivated(sender, e);
            }
            catch (Exception ex)
            {
                GEB7Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        ///     左侧工序菜单
        /// </summary>
        private void NavArea_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Nodes with no Uri are ignored and leave CurrentNav unchanged.
            var item = (sender as TreeView).SelectedItem as NavNode;
            if (item == null || string.IsNullOrEmpty(item.Uri))
            {
                return;
            }
            GEB7ServiceManager.WorkBenchService.CurrentNav = item;

            // CurrentNav is set at once, but the pad switch is queued and skipped entirely while a
            // message-box pad is visible.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(item.Uri) &&
                    !GEB7ServiceManager.WorkBenchService.MessageBoxPadVisible)
                {
                    GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = GEB7ServiceManager.WorkBenchService.GetWorkbenchPad(item, false);
                    // 使用异步,不然先检查文档异常
                    SetTitleInfo();
                }

            }));
            // Marks the routed SelectedItemChanged as handled so parent elements don't process it
            // again.
            e.Handled = true;
        }

        /// <summary>
        /// Steps run in a fixed order: pending async saves finish, Word documents are saved, and
        /// add-ins are unloaded, all before the solution itself is saved. A failing save is shown
        /// but never blocks closing, and Cancel is always false.
        /// </summary>
        private void MainFrom_Closing(object sender, CancelEventArgs e)
        {
            // 等待所有异步保存办完
            AsyncHelper.Wait();
            // 检测word文档保存
            DocumentHelper.SaveAllFile();
            // 重置GEB7 word打开文档数
            GEB7ServiceManager.UnLoadAddins();
            //关闭辅助服务
            GEB7ServiceManager.UnLoadCommonAddins();

            //exit
            try
            {
                GEB7ServiceManager.SlnService.SaveSln();
            }
            catch (Exception ex)
            {
                MessageInfo.ShowFailInfo(ex.Message);
            }
            GEB7ServiceManager.SlnService.Clear();
            e.Cancel = false;
        }


        /// <summary>
        ///     设置热线电话和QQ
        /// </summary>
        private void SetTitleInfo()
        {
            try
            {

                // The manual button is shown only when the file from GetSpecificationPath exists.
                btn_DonwDocument.Visibility = File.Exists(GetSpecificationPath())
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                JObject RegionConfig = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig; 
                //设置封面热线电话
                if (RegionConfig != null && RegionConfig.TryGetValue("hottel", out JToken hottel))
                {
                    if (string.IsNullOrEmpty(hottel.ToString()))
                    {
                        TbHotTelTitle.Visibility = TbHotTel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TbHotTelTitle.Visibility = TbHotTel.Visibility = Visibility.Visible;
                    }
                    viewModel.HotTel = hottel.ToString();
                }

                //设置QQ
                TbQQlTitle.Visibility = TbQQ.Visibility = Visibility.Collapsed;
                // Because the QQ labels were just collapsed, a RegionConfig with no "qq" key hides
                // them; an empty value also hides them.
                if (RegionConfig != null && RegionConfig.TryGetValue("qq", out JToken qq))
                {
                    if (string.IsNullOrEmpty(qq.ToString()))
                    {
                        TbQQlTitle.Visibility = TbQQ.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TbQQlTitle.Visibility = TbQQ.Visibility = Visibility.Visible;
                    }
                    viewModel.QQ = qq.ToString();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取操作手册文件路径
        /// </summary>
        /// <returns></returns>
        private string GetSpecificationPath()
        {
            var specificationPath = String.Empty;
            // Default manual name, built from SlnType's enum name; a 招标 solution gives "DALMELIO"
            // + Region + Industry + "电子招标书编制工具使用手册.docx".
            var specificationName = "DALMELIO" + GEB7ServiceManager.SlnService.CurrentSln.Region +
                                    GEB7ServiceManager.SlnService.CurrentSln.Industry + "电子" +
                                    GEB7ServiceManager.SlnService.SlnType + "书编制工具使用手册.docx";

            // Tender solutions look up "specification"; every other type looks up
            // "specificationT".
            string key = GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标 ? "specification" : "specificationT";
            bool isIndustry = false;
            if (GEB7ServiceManager.SlnService.CurrentSln.RegionConfig != null)
            {
                // The first industry whose name equals Industry and has a non-empty value under
                // the key wins; otherwise the top-level key is used; otherwise the default name
                // stays.
                foreach (var industry in GEB7ServiceManager.SlnService.CurrentSln.RegionConfig["industrys"])
                {
                    if (industry["name"].ToString().Equals(GEB7ServiceManager.SlnService.CurrentSln.Industry) &&
                        industry[key] != null && !string.IsNullOrEmpty(industry[key].ToString()))
                    {
                        specificationName = industry[key].ToString();
                        isIndustry = true;
                        break;
                    }
                }
                // 查找顶层专业
                if (!isIndustry &&
                    GEB7ServiceManager.SlnService.CurrentSln.RegionConfig.TryGetValue(key, out JToken specification))
                {
                    specificationName = specification.ToString();
                    isIndustry = true;
                }
            }

            // With WordDir set, the path is <WordDir>\操作手册\<name>; otherwise it is <region
            // template>\<Industry>\<Profession>\操作手册\<name>.
            if (GEB7ServiceManager.SlnService.CurrentSln.WordDir != null)
            {
                specificationPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "操作手册",
                    specificationName);
            }
            else
            {
                specificationPath = GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate() + "\\" +
                                    GEB7ServiceManager.SlnService.CurrentSln.Industry + "\\" +
                                    GEB7ServiceManager.SlnService.CurrentSln.Profession + "\\操作手册\\" +
                                    specificationName;
            }
            return specificationPath;
        }

        //操作手册按钮
        private void btn_DonwDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = GetSpecificationPath();

                // A missing file shows the path that was tried, while any exception is reported as
                // the region template not being installed.
                if (File.Exists(path))
                {
                    Process.Start(path);
                }
                else
                {
                    MessageInfo.ShowFailInfo("找不到操作手册：" + path);
                }
            }
            catch (Exception ex)
            {
                MessageInfo.ShowFailInfo("您还没有安装本地区模板：" + ex.Message);
            }
        }

        //付费页面按钮
        private void btn_Pay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                JObject RegionConfig = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig;
                // Both pay_url and pay_document are optional in RegionConfig; the URL is opened
                // when non-empty and the document only when it exists under the region template.
                if (RegionConfig != null)
                {
                    string pay_url = RegionConfig["pay_url"]?.ToString();
                    if (!string.IsNullOrEmpty(pay_url))
                    {
                        Process.Start(pay_url);
                    }
                    string paydoc = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(), RegionConfig["pay_document"]?.ToString());
                    if (!string.IsNullOrEmpty(paydoc) && File.Exists(paydoc))
                    {
                        Process.Start(paydoc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Pay failures are both logged and shown to the user.
                GEB7Logger.Error(ex);
                DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(ex.Message);
            }

        }

        private void MainFrom_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // AppArgs is set only when Args is non-empty, so Args[0] can be read here. Both
                // branches run ExecuteByVers, and a double-click open whose file version differs
                // from the workbench Version also minimizes the window.
                if (AppArgs != null)
                {
                    var @t = AppArgs.act;
                    switch (Args[0])
                    {
                        case "-app":
                            LaunchHelper.ExecuteByVers(t);
                            break;
                        default:
                            LaunchHelper.ExecuteByVers(t);
                            if (t.AppVers != GEB7ServiceManager.WorkBenchService.Version)
                            {
                                WindowState = WindowState.Minimized;
                            }
                            break;
                    }
                }

                // Runs after the launch task so the title info reflects the solution it may have
                // opened.
                SetTitleInfo();

                if (AppArgs != null && AppArgs.starter != null)
                {
                    // When a starter process id is given, the window is maximized and that process
                    // is killed if it is still running; failures are logged only.
                    if (AppArgs.starter.ProcessId >= 0)
                    {
                        try
                        {
                            this.WindowState = WindowState.Maximized;
                            var killProcess = Process.GetProcessById(AppArgs.starter.ProcessId);
                            if (killProcess != null && killProcess.HasExited == false)
                            {
                                killProcess.Kill();
                            }
                        }
                        catch (Exception ex)
                        {
                            GEB7Logger.Error("关闭父进程异常", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure still maximizes the window, then logs and shows the message.
                this.WindowState = WindowState.Maximized;
                GEB7Logger.Error("GZB MainFrom_Initialized", ex);
                DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(ex.Message);
            }
        }
    }
}
