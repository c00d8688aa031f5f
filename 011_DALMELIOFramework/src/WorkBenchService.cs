/*
 * Gives the rest of the program one place to reach the main page. Most members forward to the
 * BaseMainPadModel found in Page.DataContext, so Page must be set, through its internal setter,
 * before any of them is used. It opens a solution or a viewer file at startup: the file is checked
 * on the calling thread, any running instance that already has the path is handed control, and the
 * open itself runs through GTasker. NavTool is a toolbar entry whose visibility and enabled state
 * come from delegates, which only UpdateExpr evaluates.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class WorkBenchService
    {
        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsInit { get; internal set; }

        private UserControl _page;
        public UserControl Page
        {
            get { return _page; }
            internal set
            {
                _page = value;
            }
        }

        /// <summary>
        /// The cast uses "as", so a DataContext of any other type gives null here.
        /// </summary>
        BaseMainPadModel ViewModel => this.Page.DataContext as BaseMainPadModel;

        public string FooterMsg
        {
            get { return ViewModel.FooterMsg; }
            set { ViewModel.FooterMsg = value; }
        }
        public ObservableCollection<NavFlow> FlowPads
        {
            get { return ViewModel.FlowPads; }
            set { ViewModel.FlowPads = value; }
        }
        public ObservableCollection<NavTool> ToolPads
        {
            get { return ViewModel.ToolPads; }
            set { ViewModel.ToolPads = value; }
        }
        public UserControl WorkPad
        {
            get { return ViewModel.WorkPad; }
            set { ViewModel.WorkPad = value; }
        }
        /// <summary>
        /// Unlike the members around it, this list is held by the service itself; Update and
        /// SumErrorCount do not touch it.
        /// </summary>
        public ObservableCollection<NavTool> DebugTools { get; set; } = new ObservableCollection<NavTool>();
        public UserControl PoppedUpPad
        {
            get { return ViewModel.PoppedUpPad; }
            set { ViewModel.PoppedUpPad = value; }
        }
        public bool IsEnabled
        {
            get { return ViewModel.IsEnabled; }
            set { ViewModel.IsEnabled = value; }
        }
        /// <summary>
        /// Setting the same DataContext again raises no change, so it is cleared first. Restoring
        /// it then makes every binding in the work pad read its values again.
        /// </summary>
        public void ReLoadPage()
        {
            if (WorkPad != null)
            {
                var dataContext = WorkPad.DataContext;
                WorkPad.DataContext = null;
                WorkPad.DataContext = dataContext;
            }
        }
        /// <summary>
        /// Dispatcher.Invoke is synchronous, so OpenFlow has finished on the UI thread by the time
        /// this method returns.
        /// </summary>
        public void OpenPage(NavFlow pad)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ViewModel.OpenFlow(pad);
            });
        }
        public void TryOpenFile(string filepath)//出错时抛出异常
        {
            // A path that no module claims is dropped from the viewer's recent list before the
            // exception is thrown.
            var module = GModulesManager.MatchRegion(filepath);
            if (module == null)
            {
                RecentlyLogHelper.Viewer.RemoveRecently(filepath);
                throw new Exception("当前版本不支持，无法查看！");
            }
            ServiceManager.InitModule(module);
            // The open below requires the module to be a GEBViewerBase. Any other type leaves
            // viewerModule null.
            var viewerModule = ServiceManager.RModule as GEBViewerBase;

            // The workbench is initialized on the calling thread, while the view is built inside
            // Dispatcher.Invoke. An exception thrown inside the invoke reaches this method's
            // caller.
            ServiceManager.RModule.InitWorkBench();
            Application.Current.Dispatcher.Invoke(() =>
            {
                WpfPageModel page = viewerModule.AcceptAndOpen(filepath);
                if (page == null)
                {
                    RecentlyLogHelper.Viewer.RemoveRecently(filepath);
                    throw new Exception("文件已损坏或不支持，无法查看！");
                }
                // On success the work pad shows the page's auto-wired view, and IsLoaded becomes
                // true. That enables NavTool items, both save commands and the auto-save loops.
                WorkPad = ViewLocator.AutoWireViewModel(page) as UserControl;
                ServiceManager.SlnService.CurrentSln.IsLoaded = true;
                RecentlyLogHelper.Viewer.AddRecently(filepath);
                ServiceManager.MainWindowModel.LoadRegion(module);
            });
        }
        /// <summary>
        /// 启动打开项目
        /// </summary>
        /// <param name="sln"></param>
        /// <exception cref="Exception"></exception>
        public void OpenSlnOnStartup(string sln)
        {
            ServiceManager.GuxLogFrameworkAction(FnSort.双击打开);
            // A missing file throws on the calling thread, before anything runs in the background.
            if (!File.Exists(sln)) throw new Exception("文件不存在，请确认是否重命名、移动或者删除！");
            // If another running process already has this path, control switches to it and this
            // process quits.
            SearchAndSwitchToOpened(sln);
            GTasker.Run(() =>
            {
                try
                {
                    ServiceManager.SlnService.OpenSln(sln);
                    // The window title ends with the same path that SearchAndSwitchToOpened passes
                    // as the title to look for.
                    ServiceManager.MainWindowModel.Title = $"{ServiceManager.Region.软件标题}      {sln}";
                    ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                    // A failed startup open is shown to the user, and then the program exits at
                    // once.
                    ServiceManager.QuitWithoutDelay();
                }
            }, true);
        }
        /// <summary>
        /// 启动打开文件
        /// </summary>
        /// <param name="file"></param>
        /// <exception cref="Exception"></exception>
        public void OpenFileOnStartup(string file)
        {
            ServiceManager.GuxLogFrameworkAction(FnSort.双击打开);
            if (!File.Exists(file)) throw new Exception("文件不存在，请确认是否重命名、移动或者删除！");
            // Same flow as OpenSlnOnStartup, except the open goes through TryOpenFile, which also
            // sets the work pad and the recent list.
            SearchAndSwitchToOpened(file);
            GTasker.Run(() =>
            {
                try
                {
                    TryOpenFile(file);
                    ServiceManager.MainWindowModel.Title = $"{ServiceManager.Region.软件标题}      {file}";
                    ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                    ServiceManager.QuitWithoutDelay();
                }
            }, true);
        }
        /// <summary>
        /// 查找并激活已打开的项目
        /// </summary>
        /// <param name="title"></param>
        public void SearchAndSwitchToOpened(string title)
        {
            var process = ServiceManager.SearchOpenedProcess(title);
            if (process != null)
            {
                ServiceManager.SwitchToProcess(process);
                ServiceManager.QuitWithoutDelay();
            }
        }

        /// <summary>
        /// 更新界面控件上依赖此项目文件的表达式的值
        /// </summary>
        public void Update()
        {
            // Re-evaluates the Visible and Enabled delegates of every flow pad and tool pad. It
            // should be called after anything those delegates read has changed.
            for (int i = 0; i < FlowPads.Count; i++)
            {
                FlowPads[i].UpdateExpr();
            }
            
            for (int i = 0; i < ToolPads.Count; i++)
            {
                ToolPads[i].UpdateExpr();
            }
        }

        /// <summary>
        /// Sums the error counts of the flow pads only; with no flow pads the result is 0.
        /// </summary>
        public int SumErrorCount()
        {
            int count = 0;
            for (int i = 0; i < FlowPads.Count; i++)
            {
                count += FlowPads[i].SumErrorCount();
            }
            return count;
        }

        public void CreateAnswerFile()
        {
            ServiceManager.SlnService.CurrentSln.CreateAnswerFile();
        }

        public void DeleteAnswerFile()
        {
            ServiceManager.SlnService.CurrentSln.DeleteAnswerFile();
        }
    }

    /// <summary>
    /// A toolbar item. Visible and Enabled hold delegates that default to true. Their results reach
    /// the bound properties BindVisible and BindEnabled only when UpdateExpr runs.
    /// </summary>
    public class NavTool : NotifyModel
    {
        private string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                if (string.Equals(_header, value, StringComparison.Ordinal)) return;
                _header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        private string _icoImage;
        public string IcoImage
        {
            get { return _icoImage; }
            set
            {
                if (string.Equals(_icoImage, value, StringComparison.Ordinal)) return;
                _icoImage = value;
                // Both icon URLs are derived from IcoImage, so they are notified along with it.
                RaisePropertyChanged(() => IcoUrlNormal);
                RaisePropertyChanged(() => IcoUrlDisabled);
                RaisePropertyChanged(() => IcoImage);
            }
        }
        public string IcoUrlNormal
        {
            // The URLs point into the Images\tools folder at the site of origin. For example,
            // "save.png" maps to normal/save.png or disabled/save.png, and an empty name maps to
            // none.png.
            get { return string.IsNullOrEmpty(IcoImage)? "pack://SiteOfOrigin:,,,/Images/tools/none.png" : $"pack://SiteOfOrigin:,,,/Images/tools/normal/{IcoImage}"; }
        }
        public string IcoUrlDisabled
        {
            get { return string.IsNullOrEmpty(IcoImage)? "pack://SiteOfOrigin:,,,/Images/tools/none.png" : $"pack://SiteOfOrigin:,,,/Images/tools/disabled/{IcoImage}"; }
        }

        /// <summary>
        /// Assigning a new delegate only stores it; the item's state changes on the next UpdateExpr
        /// call.
        /// </summary>
        private Func<bool> _visible = () => true;
        public Func<bool> Visible
        {
            get { return _visible; }
            set
            {
                if (Equals(_visible, value)) return;
                _visible = value;
                RaisePropertyChanged(() => Visible);
            }
        }
        private Visibility _bindVisible = Visibility.Visible;
        public Visibility BindVisible
        {
            get { return _bindVisible; }
            private set
            {
                if (_bindVisible == value) return;
                _bindVisible = value;
                RaisePropertyChanged(() => BindVisible);
            }
        }

        private Func<bool> _enabled = () => true;
        public Func<bool> Enabled
        {
            get { return _enabled; }
            set
            {
                if (Equals(_enabled, value)) return;
                _enabled = value;
                RaisePropertyChanged(() => Enabled);
            }
        }
        private bool _bindEnabled = true;
        public bool BindEnabled
        {
            get { return _bindEnabled; }
            private set
            {
                if (_bindEnabled == value) return;
                _bindEnabled = value;
                RaisePropertyChanged(() => BindEnabled);
            }
        }

        private ToolCommand _command;
        public ToolCommand Command
        {
            get { return _command; }
            set
            {
                if (Equals(_command, value)) return;
                _command = value;
                RaisePropertyChanged(() => Command);
            }
        }

        public NavTool(string header)
        {
            Header = header;
        }

        public void UpdateExpr()
        {
            // Collapsed rather than Hidden, so a hidden tool takes no space in the toolbar.
            BindVisible = Visible.Invoke() ? Visibility.Visible : Visibility.Collapsed;
            // A tool stays disabled while no solution is loaded, whatever its own Enabled delegate
            // returns.
            BindEnabled = ServiceManager.SlnService.CurrentSln.IsLoaded && Enabled.Invoke();
        }
    }
}
