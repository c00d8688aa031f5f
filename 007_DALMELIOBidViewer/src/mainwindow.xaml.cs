/*
 * Hosts a viewer window that opens a bid file, unpacks it into a tree of NavBar entries and shows
 * the selected PDF. A bid can be opened from the path constructor, buttonOpen_Click or
 * OpenCommand, and each route goes through Model.OpenFile. OpenFile parses the file, sets the
 * region and options, reloads the region add-ins, unzips, checks the signature when configured,
 * decrypts, unpacks the inner package and fills TableItems. The tab and list selection handlers
 * keep Model.CurrNavBar in step with the UI and attach a viewer, either the shared PDFXControl in
 * work mode or one from DocumentHelper. The Message dialog picks its content control from a
 * MessageType.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using ICSharpCode.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.Documents;

namespace DALMELIO.BidViewer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>

    public partial class MainWindow : Window
    {
        #region 字段

        /// <summary>
        /// Static logger for the window; Model keeps its own separate static instance.
        /// </summary>
        public static ILoggingService LogServ = new GEB7LoggingService();
        /// <summary>
        /// model
        /// </summary>
        private Model _model;
        /// <summary>
        /// PDFX 
        /// </summary>
        private PDFXControl _pdfxControl;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
            // Starts with an empty model whose TableItems is an empty collection, so the bindings
            // see no tabs until a file is opened.
            this.InitializeComponent();
            this._model = new Model();
            this.DataContext = this._model;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bidPath">标书路径</param>
        public MainWindow(string bidPath)
        {
            // The path is passed to Model as BidPath and then opened by Load; DataContext is
            // assigned only inside Load after OpenFile succeeds.
            this.InitializeComponent();
            this._model = new Model(bidPath);
            this.Load(bidPath);
        }

        #endregion

        #region 事件.

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the first tab raises TabControl_SelectionChanged, which records that tab
            // as the model's CurrNavBar.
            this.tablecontrol.SelectedIndex = 0;
        }
        /// <summary>
        /// 窗口关闭后回到主界面
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any exception from these cleanup steps is logged, and the close still goes ahead
            // because e.Cancel is never set.
            try
            {
                DocumentHelper.CloseAllFile();
                DocumentHelper.RemoveProvider(DocType.PDFX);
                if (this._pdfxControl != null)
                    this._pdfxControl.Close();

                // Plain concatenation relies on BaseDirectory ending with a separator, which puts
                // the folder inside the application directory.
                string strTempPath = AppDomain.CurrentDomain.BaseDirectory;
                strTempPath += "ZTBTempFile";
                if (Directory.Exists(strTempPath))
                {
                    // The folder is deleted recursively; if a file is still in use, the delete
                    // throws, the folder stays and the error is only logged.
                    Directory.Delete(strTempPath, true);
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error(nameof(Window_Closing), ex);
            }
        }
        /// <summary>
        /// 窗口关闭退出
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the whole application when this window closes.
            Application.Current.Shutdown();
        }
        /// <summary>
        /// TabControl SelectionChang事件
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler body is queued on the dispatcher, so it reads and resets SelectedItem
            // after the current selection change has finished, not in the middle of it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                var tabcontrol = sender as TabControl;
                if (tabcontrol != null)
                {
                    var bar = tabcontrol.SelectedItem as NavBar;
                    // When the selection has been cleared and a previous bar is known, that bar is
                    // selected again, so CurrNavBar is never replaced by null in this case.
                    if (tabcontrol.SelectedItem == null && this._model.CurrNavBar != null)
                    {
                        bar = this._model.CurrNavBar;
                        tabcontrol.SelectedItem = bar;
                    }
                    this._model.CurrNavBar = bar;
                }
            }));
            // SelectionChanged is a bubbling routed event, so marking it handled keeps it from
            // also reaching selection handlers on enclosing elements.
            e.Handled = true;
        }
        /// <summary>
        /// 浏览按钮点击事件
        /// </summary>
        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // Unlike OpenCommand, this dialog accepts files of any extension.
            OpenFileDialog objDlg = new OpenFileDialog()
            {
                Filter = "标书文件(*.*;)|*.*;",
            };
            try
            {
                if (objDlg.ShowDialog() == true)
                {
                    #region 检查进程是否存在

                    // Looks at the other running instances of the same executable; if one of them
                    // has a title containing the chosen path, that window is brought forward and
                    // nothing is opened here.
                    Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    if (processes != null && processes.Length > 1)
                    {
                        foreach (Process p in processes)
                        {
                            if (p.MainWindowTitle.Contains(objDlg.FileName))
                            {
                                Core.WinAPI.User32.SwitchToThisWindow(p.MainWindowHandle, true);
                                return;
                            }
                        }
                    }

                    #endregion

                    // The stopwatch is used only for the timings written to the log.
                    Stopwatch objStopWatch = new Stopwatch();
                    objStopWatch.Start();

                    // The current PDFX control is closed before parsing, so it is closed even when
                    // the new file then fails to open.
                    if (_pdfxControl != null)
                        this._pdfxControl.Close();
                    // The file is loaded into a separate model, and _model and DataContext are
                    // swapped only on success, so a failed open keeps the previous tabs bound.
                    var newModel = new Model();
                    string objError = newModel.OpenFile(objDlg.FileName);

                    // OpenFile returns null on success and a user-facing message otherwise.
                    if (objError != null)
                    {
                        Message ms = new Message(objError, MessageType.Fail);
                        ms.ShowDialog();
                        LogServ.Info("浏览标书结果：" + objError);
                        return;
                    }

                    LogServ.Info($"10.OpenFile: {objStopWatch.Elapsed}");

                    this.Title = "标书查看工具   " + objDlg.FileName;
                    _model = newModel;
                    this.DataContext = _model;

                    LogServ.Info($"1-10.All: {objStopWatch.Elapsed}");
                    objStopWatch.Stop();

                    // After DataContext is rebound, no tab may be selected (index -1), so the
                    // first tab is selected.
                    if (this.tablecontrol.SelectedIndex == -1)
                        this.tablecontrol.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // An exception is shown to the user and logged, and whatever steps ran before it
                // stay in effect.
                DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(ex.Message);
                GEB7Logger.Error("浏览文件异常：", ex);
            }
        }
        /// <summary>
        ///  加载浏览文件
        /// </summary>
        /// <param name="file">需要加载的文件</param>
        private void Load(string file)
        {
            try
            {
                // Reuses the model built by the constructor instead of creating a new one.
                var objError = this._model.OpenFile(file);

                if (objError != null)
                {
                    var info = new Message(objError, MessageType.Fail);
                    info.ShowDialog();
                    return;
                }
                // DataContext is assigned only after a successful open.
                this.DataContext = _model;

                this.Title = "标书查看工具   " + file;

            }
            catch (Exception ex)
            {
                DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(ex.Message);
                GEB7Logger.Error("浏览文件异常_Load：", ex);
            }
        }
        /// <summary>
        /// 选择菜单变化事件
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Queued on the dispatcher for the same reason as the tab handler.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var context = sender as ListBox;
                if (context != null)
                {
                    var bar = context.SelectedItem as NavBar;
                    if (context.SelectedItem == null && this._model.CurrNavBar != null)
                    {
                        bar = this._model.CurrNavBar;
                        context.SelectedItem = bar;
                    }
                    this._model.CurrNavBar = bar;

                    // A viewer is opened only for a bar whose FilePath names an existing file; a
                    // bar with a null or missing path just becomes current.
                    if (bar != null && File.Exists(bar.FilePath))
                    {
                        // WorkMode comes from BVService.LookMode in OpenFile. In work mode one
                        // lazily created PDFXControl is reused for every file; otherwise
                        // DocumentHelper opens each file. Either way, the viewer is also set on
                        // the selected tab's bar so the tab shows it.
                        if (this._model.WorkMode)
                        {
                            if (this._pdfxControl == null)
                               _pdfxControl = new PDFXControl();
                            this._model.CurrNavBar.Viewer = this._pdfxControl.OpenFile(bar.FilePath, true, true);

                        }
                        else
                        {
                            this._model.CurrNavBar.Viewer = DocumentHelper.OpenFile(bar.FilePath, true, true, DocType.PDFX);
                        }
                        ((NavBar)this.tablecontrol.SelectedItem).Viewer = this._model.CurrNavBar.Viewer;
                    }

                }
            }));
            e.Handled = true;
        }

        /// <summary>
        /// 显示页面切换
        /// </summary>
        private void btnShowDowon_Click(object sender, RoutedEventArgs e)
        {
            // Moves to the next tab and wraps around: with 3 tabs, index 2 goes back to 0. With no
            // tabs, -1 is not less than -1, so the index is set to 0.
            if (this.tablecontrol.SelectedIndex < this.tablecontrol.Items.Count - 1)
            {
                this.tablecontrol.SelectedIndex++;
                return;
            }
            this.tablecontrol.SelectedIndex = 0;
        }

        /// <summary>
        /// 显示页面切换
        /// </summary>
        private void btnShowUp_Click(object sender, RoutedEventArgs e)
        {
            // Moves to the previous tab and wraps around: with 3 tabs, index 0 goes to 2.
            if (this.tablecontrol.SelectedIndex > 0)
            {
                this.tablecontrol.SelectedIndex--;
                return;
            }
            this.tablecontrol.SelectedIndex = this.tablecontrol.Items.Count - 1;
        }

        #endregion
    }

    #region 对话框
    /// <summary>
    /// 公共对话框
    /// </summary>
    public partial class Message : Window
    {
        #region 字段
        /// <summary>
        /// model
        /// </summary>
        private Model model;

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="messageInfo">需要显示的错误信息</param>
        /// <param name="messageType">显示信息类型</param>
        public Message(string messageInfo, MessageType messageType)
        {
            this.InitializeComponent();
            // The nested Model chooses the content control from messageType at construction.
            this.model = new Model(messageInfo, messageType);
            this.DataContext = this.model;
        }

        #endregion

        #region 方法
        /// <summary>
        /// 显示错误信息
        /// </summary>
        /// <param name="messageInfo">需要显示的信息</param>
        public void ShowFailInfo(string messageInfo)
        {
            // Replaces the dialog content with a fail view; because this goes through the Viewer
            // setter, the change is raised to the binding.
            var info = new DALMELIO.Core.Controls.MessageBox.FailInfo(messageInfo);
            this.model.Viewer = info;
        }

        #endregion
        #region Model
        /// <summary>
        /// Private view model of the dialog; it is separate from the outer Model that the main
        /// window uses.
        /// </summary>
        class Model : DALMELIO.Core.ViewModels.ViewModel
        {
            #region 字段
            private string _messageInfo;
            private UserControl viewer;

            #endregion

            #region 构造函数
            /// <summary>
            ///  构造函数
            /// </summary>
            /// <param name="messageInfo">提示信息</param>
            public Model(string messageInfo, MessageType messageType)
            {
                _messageInfo = messageInfo;
                // Success, Fail and Warning each create their own content control with the
                // message; Question creates none, so Viewer stays null.
                switch (messageType)
                {
                    case MessageType.Success:
                        Viewer = new Core.Controls.MessageBox.SuccessInfo(messageInfo);
                        break;
                    case MessageType.Fail:
                        Viewer = new Core.Controls.MessageBox.FailInfo(messageInfo);
                        break;
                    case MessageType.Warning:
                        Viewer = new Core.Controls.MessageBox.WarningInfo(messageInfo);
                        break;
                    case MessageType.Question:
                        break;
                }
            }
            #endregion

            /// <summary>
            /// 浏览器
            /// </summary>
            public UserControl Viewer
            {
                get { return viewer; }
                // SetProperty raises the change notification, so the dialog content follows later
                // assignments.
                set { SetProperty(ref viewer, value); }
            }
        }
        #endregion
    }

    #endregion

    #region Model
    /// <summary>
    /// View model of the main window: it holds the tab tree, the current bar and the mode, and
    /// exposes the toolbar commands and OpenFile.
    /// </summary>
    internal class Model : DALMELIO.Core.ViewModels.ViewModel
    {

        #region 字段&属性

        public static ILoggingService LogServ = new GEB7LoggingService();

        /// <summary>
        /// 标书的短路径
        /// </summary>
        private string BidPath = string.Empty;
        /// <summary>
        /// Starts as an empty collection; CloseViewCommand sets it to null through the setter.
        /// </summary>
        private ObservableCollection<NavBar> _tabItems = new ObservableCollection<NavBar>();
        /// <summary>
        /// 当前选择节点对象
        /// </summary>
        public NavBar CurrNavBar { get; set; }

        /// <summary>
        /// 是否工作模式标书
        /// </summary>
        public bool WorkMode { get; set; }

        /// <summary>
        /// TabControl集合
        /// </summary>
        public ObservableCollection<NavBar> TableItems
        {
            get { return this._tabItems; }
            set
            {
                // After the assignment, and only if the first tab has children, the first child of
                // every tab is marked selected. A null or empty collection skips this step.
                SetProperty(ref _tabItems, value);
                if (_tabItems != null && _tabItems.Count > 0)
                {
                    if (_tabItems[0].NavBars.Count > 0)
                    {
                        foreach (var item in _tabItems)
                        {
                            item.NavBars[0].IsSelected = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public Model(string bidPath = null)
        {
            // Without an argument, BidPath is null rather than empty.
            this.BidPath = bidPath;
        }

        #endregion

        #region 命令
        #region 命令 浏览
        /// <summary>
        /// 打开电子投标书文件命令
        /// </summary>
        public Core.Commanding.RelayCommand OpenCommand
        {
            get
            {
                // The getter builds a new RelayCommand on every read, and it can always execute.
                return new Core.Commanding.RelayCommand(
                    sender =>
                    {
                        // Limits the choice to the listed bid extensions, unlike buttonOpen_Click.
                        OpenFileDialog objDlg = new OpenFileDialog()
                        {
                            Filter = "标书文件(*.CDT;*.CDT2;*.CDZ;)|*.CDT;*.CDT2;*.CDZ;",
                        };
                        if (objDlg.ShowDialog() == true)
                        {
                            // This command opens the file into this same model instance, so on
                            // failure the earlier tree may already be partly replaced; the error
                            // is shown in a Message dialog.
                            DocumentHelper.CloseAllFile();
                            string objError = OpenFile(objDlg.FileName);
                            if (objError != null)
                            {
                                new Message(objError, MessageType.Fail).ShowDialog();
                            }
                        }
                    },
                    () => true);
            }
        }
        #endregion

        #region 命令 导出
        /// <summary>
        /// 导出命令
        /// </summary>
        public Core.Commanding.RelayCommand ExportCommand
        {
            get
            {
                return new Core.Commanding.RelayCommand(
                    sender =>
                    {
                        // Does nothing when no bar is current.
                        if (this.CurrNavBar != null)
                        {
                            SaveFileDialog svaeFileDlg = new SaveFileDialog()
                            {
                                Filter = "pdf|*.pdf",
                            };
                            if (svaeFileDlg.ShowDialog() == true)
                            {
                                // The existing target is deleted first because File.Copy without
                                // overwrite throws when the destination exists, unless it is the source itself.
                                bool samePath = string.Equals(Path.GetFullPath(this.CurrNavBar.FilePath), Path.GetFullPath(svaeFileDlg.FileName), StringComparison.OrdinalIgnoreCase);
                                // Both paths go through GetFullPath and are compared ignoring
                                // case, so C:\a\x.pdf and c:\A\X.PDF count as the same file and
                                // nothing is deleted or copied.
                                if (!samePath && File.Exists(svaeFileDlg.FileName))
                                {
                                    File.Delete(svaeFileDlg.FileName);
                                }
                                if (!samePath)
                                    File.Copy(this.CurrNavBar.FilePath, svaeFileDlg.FileName);
                            }
                        }
                    },
                    () => true);
            }
        }
        #endregion

        #region 命令 打印
        /// <summary>
        /// 打印命令
        /// </summary>
        public Core.Commanding.RelayCommand PrintCommand
        {
            get
            {
                return new Core.Commanding.RelayCommand(
                    sender =>
                    {
                        // Printing needs a current bar with an existing file. In work mode the
                        // bar's viewer is cast to PDFXControl and printed; otherwise
                        // DocumentHelper prints by path.
                        if (this.CurrNavBar != null && File.Exists(this.CurrNavBar.FilePath))
                        {
                            if (this.WorkMode)
                            {
                                ((PDFXControl)(ContentControl)this.CurrNavBar.Viewer).Print();
                            }
                            else
                            {
                                DocumentHelper.PrintFile(this.CurrNavBar.FilePath, DocType.PDFX);
                            }
                        }
                    },
                    () => true);
            }
        }
        #endregion

        #region 命令 关闭
        /// <summary>
        /// 关闭当前的浏览命令
        /// </summary>
        public Core.Commanding.RelayCommand CloseViewCommand
        {
            get
            {
                return new Core.Commanding.RelayCommand(
                    sender =>
                    {
                        // Detaches the workbench pad only when it is a MainWindow, then clears the
                        // path, the tree and the current bar.
                        if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad != null && GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is MainWindow)
                        {
                            GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
                        }
                        this.BidPath = string.Empty;
                        this.TableItems = null;
                        this.CurrNavBar = null;
                    },
                    () => true);
            }
        }
        #endregion
        #endregion

        #region 方法
        /// <summary>
        /// 根据路径打开文件
        /// </summary>
        public string OpenFile(string path)
        {
            // Steps run in a fixed order: parse, region and add-ins, outer unzip, signature,
            // decrypt, inner unpack, tree. Any step can return a message, and an unexpected
            // exception is logged and turned into a generic message.
            try
            {
                Stopwatch objStopWatch = new Stopwatch();
                objStopWatch.Start();
                // A parse error is returned before any state of this model changes.
                string parseResult = BVService.ParseFile(path);
                if (parseResult != null)
                {
                    return parseResult;
                }
                // WorkMode is read from the static BVService.LookMode, which ParseFile has just
                // set.
                this.WorkMode = BVService.LookMode;
                LogServ.Info($"1.BVService.ParseFile:{objStopWatch.Elapsed}");

                // From here on a failed step leaves BidPath on the new file and the documents
                // closed, while TableItems still holds the previous tree.
                this.BidPath = path;
                DocumentHelper.CloseAllFile();

                var bvService = new BVService();

                # region 判断地区

                objStopWatch.Reset();
                objStopWatch.Start();
                try
                {
                    // The extension is trimmed and upper-cased, so "x.cdt" gives "CDT".
                    string fileType = Path.GetExtension(this.BidPath).TrimStart('.').ToUpper();//文件类型
                    GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement = "是";//这一行必须写，不然会取到"否"
                    string region = bvService.GetRegion(fileType);
                    // The temporary value is replaced by the one the service worked out while
                    // finding the region.
                    GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement = bvService.IsGovernmentProcurement;
                    GEB7ServiceManager.OptionsService.options.SlnType = bvService.DocType;

                    LogServ.Info($"2.BVService.GetRegion: {objStopWatch.Elapsed}");
                    // A null region means the file's region is unsupported, and the add-ins are
                    // left untouched.
                    if (region == null)
                    {
                        return "标书选择有误，或不支持所属地区";
                    }

                    GEB7ServiceManager.SlnService.CurrentSln.Region = region;

                    objStopWatch.Reset();
                    objStopWatch.Start();
                }
                catch (NotSupportedException ex)
                {
                    LogServ.Info($"2.BVService.GetRegion: {objStopWatch.Elapsed}{ex.Message}{ex.InnerException}");
                    return ex.Message + Environment.NewLine + ex.InnerException.Message;
                }
                // The add-ins are removed and re-initialised only after CurrentSln.Region has been
                // set to the new region.
                GEB7ServiceManager.AddInsService.RemoveRegionAdins();
                LogServ.Info($"3.RemoveRegionAdins: {objStopWatch.Elapsed}");
                objStopWatch.Reset();
                objStopWatch.Start();

                GEB7ServiceManager.AddInsService.InitRegionAddIns();
                GEB7ServiceManager.LaunchAddins();
                LogServ.Info($"4.InitRegionAddIns: {objStopWatch.Elapsed}");

                #endregion

                objStopWatch.Reset();
                objStopWatch.Start();

                // The return value of this first unzip is not checked, unlike the inner unzip
                // below.
                bvService.Unzip(path, bvService.TempFolder);
                LogServ.Info($"5.BVService.Unzip 1: {objStopWatch.Elapsed}");
                objStopWatch.Reset();
                objStopWatch.Start();

                #region 检查签名

                // Verification runs when the VerifySign key is missing or equals "ON" in any case;
                // a value such as "off" skips it.
                string verifySign = ConfigurationSettings.AppSettings["VerifySign"];
                if (verifySign == null || verifySign.ToSafeString().ToUpper().Equals("ON"))
                {
                    bool check = bvService.Check;
                    if (!check)
                    {
                        return "校验签名失败！";
                    }
                }
                LogServ.Info($"6.BVService.VerifySignCheck: {verifySign}");

                #endregion

                objStopWatch.Reset();
                objStopWatch.Start();

                #region 解密文件

                // TempFolder is joined by concatenation, so it has to end with a separator.
                string gezipfile = bvService.TempFolder + "GEFile.zip";
                // Decryption runs only for encrypted bids; a failure with no message of its own
                // returns the generic decrypt message.
                if (bvService.IsEncrypt)
                {
                    string errorMsg = string.Empty;
                    if (!bvService.Decrypt(ref errorMsg))
                    {
                        if (string.IsNullOrEmpty(errorMsg))
                        {
                            return "解密文件失败，请核对密码和检查数字证书是否正确，重启后再试！";
                        }
                        return errorMsg;
                    }
                }
                LogServ.Info($"7.BVService.IsEncrypt: {objStopWatch.Elapsed}");
                objStopWatch.Reset();
                objStopWatch.Start();
                //标书类型变更为gzbs
                if (!File.Exists(gezipfile) && File.Exists(bvService.TempFolder + "GEFile.gzbs"))
                    gezipfile = bvService.TempFolder + "GEFile.gzbs"; ;

                #endregion

                // Filled only after the inner package has been unpacked.
                IList<NavBar> tableItems = null;

                #region 解开标书包
                // Without an inner package, a .gtbs2 bid has its top-level temp files copied into
                // a freshly recreated GEFile folder, a .gzbs BidPath goes on as it is, and any
                // other file is rejected.
                if (!File.Exists(gezipfile))
                {
                    if (".gtbs2".Equals(Path.GetExtension(path).ToLower()))
                    {
                        string folder = bvService.TempFolder + "GEFile\\";
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                        Directory.CreateDirectory(folder);
                        CopyFile(new DirectoryInfo(bvService.TempFolder), bvService.TempFolder + "GEFile\\");
                    }
                    else if (!".gzbs".Equals(Path.GetExtension(this.BidPath).ToLower()))
                    {
                        return "标书目录格式不正确！";
                    }
                }
                else
                {
                    // Unpacks the inner package into the GEFile subfolder, and a false result
                    // stops the open.
                    if (!bvService.Unzip(gezipfile, bvService.TempFolder + "GEFile"))
                    {
                        return "标书解开出错，请重试！";
                    }
                    LogServ.Info($"8.BVService.Unzip 2: {objStopWatch.Elapsed}");
                    objStopWatch.Reset();
                    objStopWatch.Start();
                }

                #endregion

                #region 左侧文件目录数据处理
                // The items are wrapped in a new collection and assigned through the setter, so
                // the first children get selected and the bindings are notified.
                tableItems = bvService.GetAllTableItems();
                var newTabItems = new ObservableCollection<NavBar>(tableItems);
                this.TableItems = newTabItems;
                // The first tab becomes current so that later commands have a bar to act on.
                if (this._tabItems.Count > 0)
                {
                    this.CurrNavBar = this._tabItems[0];
                }

                #endregion

                LogServ.Info($"9.BVService.GetTableItems:  {objStopWatch.Elapsed}");

                return null;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its stack trace and turned into one generic
                // message.
                LogServ.Info("浏览标书异常：" + ex.Message + ex.StackTrace);
                return "打开失败，请重试！";
            }
        }

        #endregion
        /// <summary>
        /// Copies only the top-level files, overwriting existing ones, by swapping the source
        /// folder's FullName prefix for desPath. With a source FullName of C:\t\ and desPath
        /// C:\t\GEFile\, the file C:\t\a.pdf becomes C:\t\GEFile\a.pdf.
        /// </summary>
        private void CopyFile(DirectoryInfo path, string desPath)
        {
            string pathfullname = path.FullName;
            FileInfo[] info = path.GetFiles();
            foreach (FileInfo file in info)
            {
                string desfile = file.FullName.Replace(pathfullname, desPath);
                file.CopyTo(desfile, true);
            }
        }


    }
    #endregion

    #region NavBar
    /// <summary>
    /// 存储浏览节点数据
    /// </summary>
    public class NavBar : DALMELIO.Core.ViewModels.ViewModel
    {
        #region 字段
        /// <summary>
        /// 浏览器对象
        /// </summary>
        private UserControl _viewer = new UserControl();
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否是选择节点
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        ///  listbox宽度
        /// </summary>
        public double Width
        {
            get
            {
                // The list is 200 wide only when there is more than one child; with one child or
                // none the width is 0, which hides it.
                return this.NavBars.Count > 1 ? 200 : 0;
            }
        }

        /// <summary>
        /// 浏览器对象
        /// </summary>
        public UserControl Viewer
        {
            get { return _viewer; }
            // SetProperty notifies bindings, so a tab updates when ListBox_SelectionChanged
            // assigns a new viewer.
            set { SetProperty(ref _viewer, value); }
        }

        /// <summary>
        /// 子集合 
        /// </summary>
        public List<NavBar> NavBars { get; set; }

        /// <summary>
        /// 文件地址,只有最后一级才会存储文件地址
        /// </summary>
        public string FilePath { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">文件路径</param>
        public NavBar(string path)
        {
            // Set only here; bars without a file are built with a null or missing path, which the
            // selection handler skips.
            this.FilePath = path;
        }
        #endregion
    }
    #endregion
}
