/*
 * View model for the main workbench. Load clears its state, reads toolbar and navigation-tree JSON
 * from enabled add-ins in the AddInTree, then merges, sorts and publishes the results. Each
 * navigation node with a Uri becomes a work pad: GetWorkbenchPad loads its UserControl once, keeps
 * it in Cache keyed by Uri, registers the node in NavTable, and hands out a new UserControlWrap
 * around it each time. Four layered pads (main, large, modal, message box) have setters that keep
 * their visibility flags and FixAirspace consistent with one another. The branding and contact
 * properties read their values from GEB7ServiceManager options and the current solution.
 */
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using ICSharpCode.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;

namespace DALMELIO.Core
{
    public class GEB7WorkBenchService : ViewModel
    {
        /// <summary>
        /// Declares a parameterless delegate named Action, so inside this class the bare name
        /// Action means this delegate. The generic Action&lt;T&gt; used in LoadNavParts still
        /// resolves to System's.
        /// </summary>
        public delegate void Action();

        /// <summary>
        /// 工作台缓存
        /// </summary>
        public SortedDictionary<string, UserControl> Cache = new SortedDictionary<string, UserControl>();
        /// <summary>
        /// 导航模块
        /// </summary>
        public SortedDictionary<string, NavNode> NavTable = new SortedDictionary<string, NavNode>();
        /// <summary>
        /// 新建File事件
        /// </summary>
        private RelayCommand _newHandler;
        public RelayCommand NewHandler
        {
            get
            {
                return _newHandler;
            }
            set
            {
                SetProperty(ref _newHandler, value, "NewHandler");
            }
        }
        /// <summary>
        /// 打开File事件
        /// </summary>
        public RelayCommand _openHandler;
        public RelayCommand OpenHandler
        {
            get
            {
                return _openHandler;
            }
            set
            {
                SetProperty(ref _openHandler, value, "OpenHandler");
            }
        }
        /// <summary>
        /// 打开项目清单事件
        /// </summary>
        public RelayCommand _goToQBHandler;
        public RelayCommand GoToQBHandler
        {
            get
            {
                return _goToQBHandler;
            }
            set
            {
                SetProperty(ref _goToQBHandler, value, "GoToQBHandler");
            }
        }
        /// <summary>
        /// 保存事件
        /// </summary>
        public RelayCommand _saveHandler;

        public RelayCommand SaveHandler
        {
            get { return _saveHandler; }
            set { SetProperty(ref _saveHandler, value, "SaveHandler"); }
        }

        /// <summary>
        /// 另存为事件
        /// </summary>
        public RelayCommand _saveAsHandler;

        public RelayCommand SaveAsHandler
        {
            get { return _saveAsHandler; }
            set { SetProperty(ref _saveAsHandler, value, "SaveAsHandler"); }
        }

        /// <summary>
        /// 错误数量
        /// </summary>
        public int ErrorCout
        {
            get
            {
                // Recomputed on every read. It sums ErrorCount over visible top-level NavPads
                // only, so child nodes are not visited here.
                int c = 0;
                foreach (var item in NavPads)
                {
                    if (item.Visible)
                        c += item.ErrorCount;
                }
                return c;
            }
        }
        /// <summary>
        /// 工具栏通知
        /// </summary>
        public Action OnToolPadsChange { get; set; }
        /// <summary>
        /// 工具栏
        /// </summary>
        private ObservableCollection<ToolNode> _toolPads = new ObservableCollection<ToolNode>();
        public ObservableCollection<ToolNode> ToolPads
        {
            get
            {
                return _toolPads;
            }
            set
            {
                SetProperty(ref _toolPads, value, "ToolPads");
                // The callback fires only when the whole collection is replaced, for example by
                // the sorted copy at the end of LoadToolPadParts, not when items are added to the
                // existing collection.
                if (OnToolPadsChange != null)
                    OnToolPadsChange();
            }
        }
        /// <summary>
        /// 导航通知
        /// </summary>
        public Action OnNavPadsChange { get; set; }
        /// <summary>
        /// 导航栏
        /// </summary>
        private ObservableCollection<NavNode> _navPads = new ObservableCollection<NavNode>();
        public ObservableCollection<NavNode> NavPads
        {
            get
            {
                return _navPads;
            }
            set
            {
                SetProperty(ref _navPads, value, "NavPads");
                // As with ToolPads, this runs on replacement of the collection, which LoadNavParts
                // does once after merging.
                if (OnNavPadsChange != null)
                    OnNavPadsChange();
            }
        }
        /// <summary>
        /// 工作区导航缓存
        /// </summary>
        private ObservableCollection<UserControl> _workPads = new ObservableCollection<UserControl>();
        public ObservableCollection<UserControl> WorkPads
        {
            get
            {
                return _workPads;
            }
            set
            {
                SetProperty(ref _workPads, value, "WorkPads");
            }
        }
        /// <summary>
        /// 当前导航
        /// </summary>
        public NavNode CurrentNav { get; set; }
        /// <summary>
        /// 根据Uri 获取节点
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public NavNode GetNavByUri(String u)
        {
            // The dictionary indexer throws KeyNotFoundException for a Uri that GetWorkbenchPad
            // has not yet registered.
            return NavTable[u];
        }
        /// <summary>
        /// 多标段使用
        /// </summary>
        public bool IsMul_Section { get; set; }
        /// <summary>
        /// 标段划分 of a multi-section tender (分组招标 / 标段招标)
        /// </summary>
        public string IsMul_Group { get; set; }
        /// <summary>
        /// 多标段 招标清单使用
        /// </summary>
        public bool IsMul_Bider_Section { get; set; }
        /// <summary>
        /// 多标段 标段投标清单使用 传入标段GUID
        /// </summary>
        public string Section_GUID { get; set; }
        /// <summary>
        /// 多标段 招标清单使用，传入多标段GUID
        /// </summary>
        public string Section_GUIDs { get; set; }

        /// <summary>
        /// 获取/设置 RegionType
        /// </summary>
        private string _regionType = string.Empty;
        public string RegionType
        {
            get
            {
                return this._regionType;
            }
            set
            {
                this.SetProperty(ref this._regionType, value, "RegionType");
            }
        }
        /// <summary>
        /// 获取/设置 ProfessionType
        /// </summary>
        private string _professionType = string.Empty;
        public string ProfessionType
        {
            get
            {
                return this._professionType;
            }
            set
            {
                this.SetProperty(ref this._professionType, value, "ProfessionType");
            }
        }
        /// <summary>
        /// 工作域
        /// </summary>
        public event EventHandler OnWorkbenchPadChangeHanlder;


        public Action OnWorkbenchPadChange { get; set; }

        private object _activeWorkbenchPad;
        public object ActiveWorkbenchPad
        {
            get
            {
                return _activeWorkbenchPad;
            }
            set
            {
                SetProperty(ref _activeWorkbenchPad, value, "ActiveWorkbenchPad");
                // Switching the main pad hides the large and modal layers and clears FixAirspace.
                // Setting the pad to null also hides the pay button.
                LargeActiveWorkbenchPadVisible = false;
                ModelWorkbenchPadVisible = false;
                FixAirspace = false;
                BtnPayVisible = value != null ;
                if (OnWorkbenchPadChange != null)
                    OnWorkbenchPadChange();
                //临时处理 7.3.2工单
                if (OnWorkbenchPadChangeHanlder != null)
                {
                    // The event is raised with a null sender and null arguments, after the Action
                    // callback.
                    OnWorkbenchPadChangeHanlder(null, null);
                }
            }
        }
        private object _largeActiveWorkbenchPad;
        public object LargeActiveWorkbenchPad
        {
            get
            {
                return _largeActiveWorkbenchPad;
            }
            set
            {
                SetProperty(ref _largeActiveWorkbenchPad, value, "LargeActiveWorkbenchPad");
                // With no large pad, the layer is hidden and FixAirspace is cleared whether or not
                // a main pad exists.
                if (value == null)
                {
                    //如果工作域没有值，则设置工作域不可见
                    FixAirspace = false;
                    LargeActiveWorkbenchPadVisible = false;
                }
                else
                {
                    // Order matters. When a main pad exists and no message box is set, hiding the
                    // modal layer clears FixAirspace, and the next statement sets it back to true.
                    ModelWorkbenchPadVisible = false;
                    //当工作域有值的，则 FixAirspace＝true 才会使弱来同步前台显示
                    if (ActiveWorkbenchPad != null)
                    {
                        FixAirspace = true;
                    }
                    LargeActiveWorkbenchPadVisible = true;
                }

            }
        }
        private bool _largeActiveWorkbenchPadVisible;
        public bool LargeActiveWorkbenchPadVisible
        {
            get
            {
                return _largeActiveWorkbenchPadVisible;
            }
            set
            {
                // Hiding this layer while a main pad exists clears FixAirspace even if a modal or
                // message box layer is still shown.
                SetProperty(ref _largeActiveWorkbenchPadVisible, value, "LargeActiveWorkbenchPadVisible");
                //当工作域界面值为null 或者 工作域不可见时，FixAirspace  设为false ，为了弹出窗口不会显示都后面
                if (ActiveWorkbenchPad != null && !value)
                {
                    FixAirspace = false;
                }

            }
        }
        private bool _modelWorkbenchPadVisible;
        public bool ModelWorkbenchPadVisible
        {
            get
            {
                return _modelWorkbenchPadVisible;
            }
            set
            {
                SetProperty(ref _modelWorkbenchPadVisible, value, "ModelWorkbenchPadVisible");
                //当工作域界面值为null 或者 工作域不可见时，FixAirspace  设为false ，为了弹出窗口不会显示都后面
                if (ActiveWorkbenchPad != null && !value && MessageBoxPad == null)
                {
                    FixAirspace = false;
                }
            }
        }
        private object _modelWorkbenchPad;
        public object ModelWorkbenchPad
        {
            get
            {
                return _modelWorkbenchPad;
            }
            set
            {
                SetProperty(ref _modelWorkbenchPad, value, "ModelWorkbenchPad");
                if (value == null)
                {   //界面值为null 则不显示工作域
                    // FixAirspace is left alone while a message box pad is present. The visibility
                    // setter below applies the same rule again.
                    if (MessageBoxPad == null)
                    {
                        FixAirspace = false;
                    }
                    ModelWorkbenchPadVisible = false;
                }
                else
                {
                    //当工作域界面值不为null 时，则 FixAirspace＝true 才会使弱来同步前台显示
                    if (ActiveWorkbenchPad != null)
                    {
                        // Without a main pad, FixAirspace is not raised even though the modal
                        // layer becomes visible.
                        FixAirspace = true;
                    }
                    ModelWorkbenchPadVisible = true;
                }

            }
        }
        private bool _messageBoxPadVisible;
        public bool MessageBoxPadVisible
        {
            get
            {
                return _messageBoxPadVisible;
            }
            set
            {
                SetProperty(ref _messageBoxPadVisible, value, "MessageBoxPadVisible");
                //当工作域界面值为null 或者 工作域不可见时，FixAirspace  设为false ，为了弹出窗口不会显示都后面
                if (ActiveWorkbenchPad != null && !value && ModelWorkbenchPad == null)
                {
                    FixAirspace = false;
                }
            }
        }
        private object _messageBoxPad;
        public object MessageBoxPad
        {
            get
            {   
                return _messageBoxPad;
            }
            set
            {
                SetProperty(ref _messageBoxPad, value, "MessageBoxPad");
                if (value == null)
                {   
                    //界面值为null 则不显示工作域
                    if (ActiveWorkbenchPad != null)
                    {
                        // FixAirspace is cleared only when no modal layer is showing. For example,
                        // with a main pad and a visible modal pad, removing the message box keeps
                        // FixAirspace true.
                        if (ModelWorkbenchPad == null || !ModelWorkbenchPadVisible)
                        {
                            FixAirspace = false;
                        }
                           
                    }
                    // Hiding the message box also runs its own visibility rule, which may clear
                    // FixAirspace again when no modal pad is set.
                    MessageBoxPadVisible = false;
                }
                else
                {
                    //当工作域界面值不为null 时，则 FixAirspace＝true 才会使弱来同步前台显示
                    if (ActiveWorkbenchPad != null ||(ModelWorkbenchPad!=null && ModelWorkbenchPadVisible))
                    {
                        FixAirspace = true;
                    }
                    MessageBoxPadVisible = true;
                }

            }
        }

        private bool _fixAirspace;
        /// <summary>
        /// <para> 与工作域有关的界面解决模态弹出窗口无法在最前面显示的问题</para>
        /// <para> 为了解决弱来窗口无法在WPFHost上进行模态的问题。本属性结合工作域使用</para>
        /// <para> true 时模态窗口会显示在最前面；false时，模态窗口无法显示在最前面</para>
        /// </summary>
        public bool FixAirspace
        {
            get
            {
                return _fixAirspace;
            }
            set
            {
                SetProperty(ref _fixAirspace, value, "FixAirspace");
            }
        }

        public string Version
        {
            // GetExecutingAssembly returns the assembly containing this class, so this reports the
            // core library's version.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
        public string VersionInfo
        {
            get
            {
                // Any solution type other than the bidder one, including unexpected values, shows
                // the tender label.
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                    return "招标版";
                else if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    return "投标版";
                else
                    return "招标版";
            }
        }
        public string IconPath
        {
            get
            {
                // A configured icon path wins. Otherwise every solution type except tender gets
                // the bidder icon.
                if (!string.IsNullOrEmpty(GEB7ServiceManager.OptionsService.options.SlnIconPath))
                    return GEB7ServiceManager.OptionsService.options.SlnIconPath;
                else if (GEB7ServiceManager.SlnService.SlnType != SlnEnum.招标)
                    return "/DALMELIO.Share;Component/Images/logo/BidLogo.ico";
                return "/DALMELIO.Share;Component/Images/logo/TenderLogo.ico";
            }
        }
        public string LogoPath
        {
            get
            {
                if (!string.IsNullOrEmpty(GEB7ServiceManager.OptionsService.options.SlnLogoPath))
                {
                    return GEB7ServiceManager.OptionsService.options.SlnLogoPath;
                }
                else
                    return "/DALMELIO.Share;Component/Images/Logo.png";
            }
        }

        private string _title;
        public string Title
        {
            get
            {
                // When no title has been set, the getter caches SlnDsc into _title without raising
                // a change notification.
                if (string.IsNullOrEmpty(_title))
                {
                    _title = GEB7ServiceManager.OptionsService.options.SlnDsc;
                }
                return _title;
            }
            set
            {
                // A set value is always prefixed with SlnDsc and six spaces. For example, with
                // SlnDsc "S", setting "p" stores "S      p".
                var indent = GEB7ServiceManager.OptionsService.options.SlnDsc + "      ";
                SetProperty(ref _title, indent + value, "Title");
            }
        }
        private string _hotTel;
        public string HotTel
        {
            get
            {
                if (string.IsNullOrEmpty(_hotTel))
                {
                    // The built-in number is used unless the current solution has a region whose
                    // config contains "hottel". The result is computed once: later region changes
                    // are picked up only after the value is set to empty.
                    _hotTel = "010-55501234";
                    if (GEB7ServiceManager.SlnService.CurrentSln != null &&
                        !string.IsNullOrEmpty(GEB7ServiceManager.SlnService.CurrentSln.Region))
                    {
                        var dConfig = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig;
                        JToken hotTelToken;
                        if (dConfig != null && dConfig.TryGetValue("hottel", out hotTelToken))
                        {
                            _hotTel = hotTelToken.ToString();
                        }
                    }
                }
                return _hotTel;
            }
            set { SetProperty(ref _hotTel, value, "HotTel"); }
        }
        private string _qq;
        public string QQ
        {
            get
            {
                // There is no default here, so the value stays null when no region config supplies
                // "qq". Once found, it is not re-read.
                if (string.IsNullOrEmpty(_qq) && GEB7ServiceManager.SlnService.CurrentSln != null &&
                    !string.IsNullOrEmpty(GEB7ServiceManager.SlnService.CurrentSln.Region))
                {
                    JToken QQToken;
                    if (GEB7ServiceManager.SlnService.CurrentSln.RegionConfig.TryGetValue("qq", out QQToken))
                    {
                        _qq = QQToken.ToString();
                    }
                }
                return _qq;
            }
            set { SetProperty(ref _qq, value, "QQ"); }
        }

        public GEB7WorkBenchService()
        {
        }
        /// <summary>
        /// Order matters. The layers are cleared with the main page last, so its setter resets the
        /// layer flags. The toolbar is loaded before the navigation tree. NavTable is not cleared
        /// here.
        /// </summary>
        public void Load()
        {
            ModelWorkbenchPad = null;
            LargeActiveWorkbenchPad = null;
            ActiveWorkbenchPad = null;
            Cache.Clear();
            WorkPads.Clear();
            ToolPads.Clear();
            // LoadToolPadParts ends by replacing ToolPads with a sorted copy, which triggers
            // OnToolPadsChange.
            LoadToolPadParts();
            NavPads.Clear();
            // LoadNavParts ends with InitWorkPad, which refills WorkPads and Cache from the new
            // tree.
            LoadNavParts();

        }
        /// <summary>
        /// 合并树形结构的Nav值
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="src"></param>
        void CombineNavPads(IList<NavNode> dest, IList<NavNode> src)
        {
            foreach (NavNode item in src)
            {
                bool flag = false;
                foreach (NavNode ds in dest)
                {
                    // Two nodes match when both are roots or their XPaths are equal, and their
                    // Headers are equal. The source node must also belong to the current solution
                    // type, and at least one side must have children. Matched children merge
                    // recursively into dest.
                    if (((item.IsRoot && ds.IsRoot) || item.XPath.Equals(ds.XPath)) && item.Header.Equals(ds.Header))
                    {
                        if (item.Type.Equals(GEB7ServiceManager.SlnService.SlnType))
                        {
                            if (item.Items != null || ds.Items != null)
                            {
                                CombineNavPads(ds.Items, item.Items);
                                flag = true;
                            }
                        }
                    }
                }
                // A source node that matched nothing is appended as is, along with its whole
                // subtree. If it matches several dest nodes, it is merged into each of them.
                if (!flag)
                {
                    dest.Add(item);
                }
            }
        }

        /// <summary>
        /// 解析算法
        /// </summary>
        /// <param name="navs"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        ObservableCollection<NavNode> Prepare(ObservableCollection<NavNode> navs, NavNode parent)
        {
            // Builds new copies rather than editing the input list. The one exception is the root
            // XPath prefix below, which is written onto the original node.
            ObservableCollection<NavNode> ret = new ObservableCollection<NavNode>();
            foreach (NavNode nav in navs)
            {
                if (nav.IsRoot && parent != null && !string.IsNullOrEmpty(parent.xpath))
                {
                    // Nested roots get the parent path prepended. For example, parent XPath "a"
                    // and child xpath "b" give "a/b".
                    nav.XPath = parent.XPath + "/" + nav.xpath;
                }
                if (nav.IsArray)
                {
                    // An array node stands for its whole Next chain. Each linked node becomes its
                    // own sibling copy, with a GUID taken from that copy.
                    for (var i = nav; i != null; i = i.Next as NavNode)
                    {
                        NavNode copy = i.Copy();
                        if (parent != null && !parent.IsRoot)
                        {
                            // Under a non-root parent, the path is the parent's XPath, extended by
                            // "/" and the child's xpath when one is present. Children of a root
                            // keep their own path.
                            copy.XPath = string.IsNullOrEmpty(copy.xpath) ? parent.XPath : parent.XPath + "/" + copy.xpath;
                        }
                        if (!string.IsNullOrEmpty(copy.Uri))
                        {
                            copy.Uri = UrlHepler.AppentParameter(copy.Uri, "GUID", copy.GetValueAsString("GUID"));
                        }
                        // Recursion passes the copy as parent, so grandchildren see the
                        // already-rewritten XPath and GUID.
                        copy.Items = Prepare(copy.Items, copy);
                        ret.Add(copy);
                    }
                }
                else
                {
                    NavNode copy = nav.Copy();
                    if (parent != null && !parent.IsRoot)
                    {
                        copy.XPath = string.IsNullOrEmpty(copy.xpath) ? parent.XPath : parent.XPath + "/" + copy.xpath;
                    }
                    if (!string.IsNullOrEmpty(copy.Uri))
                    {
                        var guid = copy.GetValueAsString("GUID");
                        // A plain node without its own GUID inherits the parent's GUID, so child
                        // pages open on the parent's record.
                        if (string.IsNullOrEmpty(guid) && parent != null)
                        {
                            guid = parent.GetValueAsString("GUID");
                        }
                        copy.Uri = UrlHepler.AppentParameter(copy.Uri, "GUID", guid);
                    }
                    copy.Items = Prepare(copy.Items, copy);
                    ret.Add(copy);
                }
            }
            return ret;
        }

        public void InitWorkPad()
        {
            InitWorkPad(NavPads);
        }

        void InitWorkPad(ObservableCollection<NavNode> navs)
        {
            // Depth-first walk. Every node with a Uri adds one wrapper to WorkPads and, through
            // GetWorkbenchPad, registers itself in NavTable and Cache.
            foreach (NavNode item in navs)
            {
                if (!string.IsNullOrEmpty(item.Uri))
                {
                    UserControl a = GetWorkbenchPad(item);
                    WorkPads.Add(a);
                }
                if (item.HasItems)
                {
                    InitWorkPad(item.Items);
                }
            }
        }

        /// <summary>
        /// 从插件中加载导航树
        /// </summary>
        public void LoadNavParts()
        {
            try
            {
                // The solution-specific path is read first and the shared path after it, so on
                // merging, the specific add-ins' nodes are already in NavPads.
                var codons = AddInTree.BuildItems<NavPadDiscriptor>(((GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标) ? "DALMELIO/Tender/Mainframe/NavPad" : "DALMELIO/Bidder/Mainframe/NavPad"), null, false);
                //加载unpackaging的navpad
                var codonsUnPackage = AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Mainframe/NavPad", null, false);
                codons.AddRange(codonsUnPackage);
                // A failure in one add-in is caught per descriptor, so the remaining add-ins still
                // load.
                foreach (NavPadDiscriptor discriptor in codons)
                {
                    try
                    {
                        var dlls = discriptor.Codon.AddIn.FileName.Replace(".addin", ".dll");
                        if (discriptor.Codon.AddIn.Enabled)
                        {
                            // Loading the add-in's assembly lets the pack URI below resolve the
                            // add-in's embedded resource.
                            Assembly a = Assembly.LoadFrom(dlls);

                            var loadUri = new Uri("pack://application:,,,/" + discriptor.Codon.AddIn.Name + ";Component/" + discriptor.Codon.Properties["NavStyle"], UriKind.RelativeOrAbsolute);
                            Stream s = Application.GetResourceStream(loadUri).Stream;
                            s.Position = 0;
                            ObservableCollection<NavNode> ls = JsonConvert.DeserializeObject<ObservableCollection<NavNode>>(new StreamReader(s).ReadToEnd());

                            // Assigned null first so the anonymous method can call itself
                            // recursively through the variable.
                            Action<ObservableCollection<NavNode>> SetSlnType = null;
                            SetSlnType = delegate(ObservableCollection<NavNode> navnodes)
                            {

                                foreach (var nav in navnodes)
                                {
                                    var key = "DALMELIO/Mainframe/NavPad";
                                    // Add-ins registered under the shared path keep the Type from
                                    // their JSON. All others have every node stamped with the
                                    // current solution type.
                                    if (!discriptor.Codon.AddIn.Paths.ContainsKey(key))
                                    {
                                        nav.Type = GEB7ServiceManager.SlnService.SlnType;
                                        SetSlnType.Invoke(nav.Items);
                                    }

                                }
                            };
                            SetSlnType(ls);
                            ls = Prepare(ls, null);
                            foreach (NavNode item in ls)
                            {
                                bool flag = false;
                                foreach (NavNode ds in NavPads)
                                {
                                    // Top-level merge uses the same match rule as CombineNavPads,
                                    // except that the Type check applies only to new, unmatched
                                    // nodes.
                                    if (((ds.IsRoot && item.IsRoot) || ds.XPath.Equals(item.XPath)) && ds.Header.Equals(item.Header))
                                    {
                                        if (ds.Items != null || item.Items != null)
                                        {

                                            CombineNavPads(ds.Items, item.Items);
                                            flag = true;
                                        }
                                    }
                                    // Every existing root's children are re-sorted by OrderIndex
                                    // on each pass, whether or not that root matched.
                                    ds.Items = new ObservableCollection<NavNode>(ds.Items.OrderBy(t => { return t.OrderIndex; }));
                                }
                                if (flag == false)
                                {
                                    // Unmatched roots of another solution type are dropped.
                                    if (item.Type.Equals(GEB7ServiceManager.SlnService.SlnType))
                                    {
                                        NavPads.Add(item);
                                    }
                                }
                            }
                            // After each add-in, the selection follows the first-child chain from
                            // the first root down to a leaf.
                            if (NavPads.Count > 0)
                            {
                                var select = NavPads[0];
                                while (select.HasItems)
                                {
                                    select = select.Items[0];
                                }
                                select.IsSelected = true;
                            }

                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }//end for codon
                // Replacing the collection triggers OnNavPadsChange once, with the roots ordered
                // by OrderIndex.
                NavPads = new ObservableCollection<NavNode>(NavPads.OrderBy(item => { return item.OrderIndex; }));
                InitWorkPad();
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("LoadNavParts", ex);
            }
        }
        /// <summary>
        /// 重新加载workbenchpad的缓存。
        /// </summary>
        public void ReloadWorkbenchPad()
        {
            // NavTable is not changed during this loop, because every Uri is already a key. Only
            // Cache entries are replaced, and the returned wrappers are discarded.
            foreach (var item in this.NavTable.Values)
            {
                GetWorkbenchPad(item, true);
            }
        }
        /// <summary>
        /// 加载WorkbenchPad
        /// </summary>
        /// <param name="nav"></param>
        /// <returns></returns>
        public UserControl GetWorkbenchPad(NavNode nav, bool reload = false)
        {
            string uri = nav.Uri;

            // A forced reload, or a node not marked for caching, evicts the entry so the control
            // is built again. nav.Uri must not be null, or the dictionary calls throw.
            if ((reload && Cache.ContainsKey(uri)) || !nav.IsCacheNav)
            {
                Cache.Remove(uri);
            }
            if (!NavTable.ContainsKey(uri))
            {
                NavTable.Add(uri, nav);
            }
            if (Cache.ContainsKey(uri))
            {
                // On a cache hit, each call gets a new wrapper around the same cached control.
                return new UserControlWrap(Cache[uri]) { Tag = uri };
            }

            this.CurrentNav = nav;
            // The lock is taken on the node being loaded.
            lock (this.CurrentNav)
            {
                this.CurrentNav = nav;
                var loadUri = new Uri(uri, UriKind.RelativeOrAbsolute);

                // The Uri must name a XAML component whose root is a UserControl, since the result
                // is used without a null check.
                UserControl u = Application.LoadComponent(loadUri) as UserControl;
                u.Tag = uri;
                Cache.Add(uri, u);

                return new UserControlWrap(u) { Tag = uri };
            }
        }
        /// <summary>
        /// 从插件中加载工具栏
        /// </summary>
        public void LoadToolPadParts()
        {
            try
            {
                // Same layout as LoadNavParts: the solution-specific toolbar path is read first,
                // then the shared one.
                var codons = AddInTree.BuildItems<ToolPadDiscriptor>((GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标) ? "DALMELIO/Tender/Mainframe/ToolPad" : "DALMELIO/Bidder/Mainframe/ToolPad", null, false);
                //加载unpackaging的ToolPad
                var codonsUnPackage = AddInTree.BuildItems<ToolPadDiscriptor>("DALMELIO/Mainframe/ToolPad", null, false);
                codons.AddRange(codonsUnPackage);
                foreach (ToolPadDiscriptor discriptor in codons)
                {
                    if (discriptor.Codon.AddIn.Enabled)
                    {
                        try
                        {
                            Assembly a = Assembly.LoadFrom(discriptor.Codon.AddIn.FileName.Replace(".addin", ".dll"));
                            var loadUri = new Uri("pack://application:,,,/" + discriptor.Codon.AddIn.Name + ";Component/" + discriptor.Codon.Properties["ToolStyle"], UriKind.RelativeOrAbsolute);
                            // The add-in's class property names the object that supplies a command
                            // for each tool name.
                            var handler = discriptor.Codon.AddIn.CreateObject(discriptor.Codon.Properties["class"]);
                            Stream s = null;
                            bool readOK = true;
                            //先读取项目中的toolbar配置文件
                            try
                            {
                                s = Application.GetResourceStream(loadUri).Stream;
                            }
                            catch (Exception e)
                            {
                                readOK = false;
                            }
                            //项目中没有则读取UI目录下的toolbar配置文件
                            if (readOK == false)
                            {
                                // If the resource is missing at ToolStyle, the same name under the
                                // add-in's UI folder is tried. A second failure abandons this
                                // add-in.
                                loadUri = new Uri("pack://application:,,,/" + discriptor.Codon.AddIn.Name + ";Component/UI/" + discriptor.Codon.Properties["ToolStyle"], UriKind.RelativeOrAbsolute);
                                s = Application.GetResourceStream(loadUri).Stream;
                            }

                            s.Position = 0;
                            List<ToolNode> ls = JsonConvert.DeserializeObject<List<ToolNode>>(new StreamReader(s).ReadToEnd());
                            foreach (ToolNode node in ls)
                            {
                                var key = "DALMELIO/Mainframe/ToolPad";
                                if (!discriptor.Codon.AddIn.Paths.ContainsKey(key))
                                {
                                    node.Type = GEB7ServiceManager.SlnService.SlnType;
                                }
                            }
                            foreach (var tool in ls)
                            {
                                // Binding is late-bound through dynamic, so the handler only needs
                                // a GetCommand method taking the tool name.
                                tool.Command = (ICommand)((dynamic)handler).GetCommand(tool.Name);
                                //插件中，需要做销毁处理
                                tool.AddinName = discriptor.Codon.AddIn.Name;
                                // The first tool with a given Name and the current solution type
                                // wins; later duplicates are skipped.
                                var qc = ToolPads.FirstOrDefault(p => p.Name == tool.Name && p.Type == GEB7ServiceManager.SlnService.SlnType);
                                if (qc == null)
                                {
                                    ToolPads.Add(tool);
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                // Sorting into a new collection goes through the setter, which raises
                // OnToolPadsChange.
                ToolPads = new ObservableCollection<ToolNode>(ToolPads.OrderBy(item => { return item.OrderIndex; }));//按OrderIndex节点的值进行排序，用以控制工具栏节点显示的顺序
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("LoadToolPadParts:", ex);
            }
        }
        /// <summary>
        /// 付费按钮可见性
        /// </summary>
        private bool _btnPayVisible;
        /// <summary>
        /// Driven by ActiveWorkbenchPad: shown whenever a main pad is set.
        /// </summary>
        public bool BtnPayVisible
        {
            get { return _btnPayVisible; }
            set { SetProperty(ref _btnPayVisible, value, "BtnPayVisible"); }
        }
    }
}
