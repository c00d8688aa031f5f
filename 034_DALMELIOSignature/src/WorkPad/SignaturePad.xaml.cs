/*
 * Builds the list of PDF tabs offered for signing and opens the selected one in a viewer. The
 * nested Model reads the catalog under "签章/签章文件目录" for the current solution type and turns its
 * entries into NavBar tabs through LoadFile, LoadBidFiles, LoadBidFile and LoadFileNodes. The tabs
 * are collected in TableItems, and the most recently added one becomes CurrNavBar. If the solution
 * settings say the files are not yet converted, the Model shows a progress pad instead and loads
 * no tabs. The control binds to the Model and creates a tab's Viewer through
 * DocumentHelper.OpenFile at construction and whenever the tab selection changes.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Signature.WorkPad
{
    /// <summary>
    /// SignaturePad 的交互逻辑
    /// </summary>
    public partial class SignaturePad : UserControl
    {
        /// <summary>
        /// View model bound as the DataContext; its list of tabs is filled once, in the
        /// constructor, unless conversion is still pending.
        /// </summary>
        public class Model : DataModel
        {

            /// <summary>
            /// Placeholder with an empty path, so CurrNavBar is non-null before any tab is loaded.
            /// </summary>
            private NavBar _currNavBar = new NavBar("");
            private ObservableCollection<NavBar> _tabItems = new ObservableCollection<NavBar>();
            public Dictionary<string, ObservableCollection<NavBar>> DirOfTableItems = new Dictionary<string, ObservableCollection<NavBar>>();

            private bool _barVisible;
            /// <summary>
            /// Setting false swaps TableItems for the list held by BarWorkbenchPad and writes
            /// bool.TrueString to "是否已转换", "是否已签章" and "是否重新签章". Both true and false are forwarded
            /// to WorkBenchService.ModelWorkbenchPadVisible before the change notification is
            /// raised.
            /// </summary>
            public bool BarVisible
            {
                get { return this._barVisible; }
                set
                {
                    if (value == false)
                    {
                        // Clearing first empties the current collection for anything still bound
                        // to it, before TableItems points to the new list.
                        _tabItems.Clear();
                        TableItems = BarWorkbenchPad.TableItems;
                        new DataModel("转换PDF文件").SetValue("是否已转换", bool.TrueString);
                        DataModel data = new DataModel("发布标书");
                        data.SetValue("是否已签章", bool.TrueString);
                        data.SetValue("是否重新签章", bool.TrueString);
                    }
                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = value;
                    SetProperty(ref _barVisible, value, "BarVisible");
                }
            }
            public NavBar CurrNavBar
            {
                get { return this._currNavBar; }
                set
                {
                    this.SetProperty(ref this._currNavBar, value, "CurrNavBar");
                }
            }
            public ObservableCollection<NavBar> TableItems
            {
                get { return this._tabItems; }
                set { this.SetProperty(ref this._tabItems, value, "TableItems"); }
            }
            private ProgressBarWin _barWorkbenchPad;
            /// <summary>
            /// Created on first access and then reused; it receives this Model in its constructor.
            /// </summary>
            public ProgressBarWin BarWorkbenchPad
            {
                get
                {
                    if (_barWorkbenchPad == null)
                    {
                        _barWorkbenchPad = new ProgressBarWin(this);
                    }
                    return _barWorkbenchPad;
                }
            }

            public Model(string path) : base(path)
            {
                // The solution is saved before the conversion flag is read. A missing or
                // unparsable "签章/文件是否已转换" value counts as false, which leads to the progress pad
                // rather than the file list.
                try
                {
                    var dataPublish = new DataModel("转换PDF文件");
                    GEB7ServiceManager.SlnService.SaveSln();
                    bool flag = new DataModel("签章/文件是否已转换").GetValue("Value").ToSafeBoolean(false);
                    if (!flag)
                    {
                        //显示进度条
                        GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = BarWorkbenchPad;
                        BarVisible = true;
                    }
                    else
                    {
                        _tabItems.Clear();
                        LoadFile();
                        TableItems = _tabItems;
                    }

                }
                catch (Exception ex)
                {
                    // Any failure is only logged, so the control still constructs, possibly with
                    // an empty or partly filled TableItems.
                    GEB7Logger.Error("SignaturePad:" + ex.Message);
                }

            }
            #region Event  
            /// <summary>
            /// Walks every child of the catalog node for the current solution type and works out a
            /// tab type for each. 标书 and 答疑 entries go to LoadBidFiles, and 清单 entries are added
            /// directly when their data and signed PDF are present.
            /// </summary>
            public void LoadFile()
            {
                string SlnType = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
                // A 招标 solution that is an answer file is read from the 答疑 catalog. Its 清单 entries
                // then take the non-招标 branch below.
                if (SlnType.Equals("招标") && GEB7ServiceManager.SlnService.IsAnswerFile)
                {
                    SlnType = "答疑";
                }
                XmlNodeList nodes = null;
                if (new DataModel("签章/签章文件目录/" + SlnType)!=null)
                {
                    nodes = new DataModel("签章/签章文件目录/"+SlnType).Node.ChildNodes;
                }
                else
                {
                    return;
                }
               
                string node_Type = string.Empty;
                foreach (XmlNode nodeItem in nodes)
                {
                    // The type is reset on each pass, so an entry that matches no name and has no
                    // Type attribute keeps an empty type.
                    node_Type = string.Empty;
                    if (nodeItem.GetValue("Value").Equals(bool.TrueString))
                    {
                        node_Type = "";
                    }
                    #region 答疑文件
                    // Name-to-type mapping. Under 招标 or 答疑 four names are recognised; under other
                    // types only 工程量清单 and 示范文本 are.
                    if (SlnType == "招标" || SlnType == "答疑")
                    {

                        if (nodeItem.Name == "工程量清单")
                        {
                            node_Type = "清单";
                        }
                        else if (nodeItem.Name == "控制价清单")
                        {
                            node_Type = "清单";
                        }
                        else if (nodeItem.Name == "示范文本")
                        {
                            node_Type = "标书";
                        }
                        else if (nodeItem.Name == "答疑对比表")
                        {
                            node_Type = "答疑";
                        }
                    }
                    #endregion
                    else
                    {
                        if (nodeItem.Name == "工程量清单")
                        {
                            node_Type = "清单";
                        }
                        else if (nodeItem.Name == "示范文本")
                        {
                            node_Type = "标书";
                        }
                    }
                    // An explicit Type attribute wins over the name-based mapping.
                    if (nodeItem.Attributes["Type"] != null)
                    {
                        node_Type = nodeItem.GetValue("Type");
                    }
                    // An empty or unknown type matches no case and produces no tab.
                    switch (node_Type)
                    {
                        case "标书"://招标文件
                        case "答疑"://答疑文件
                            LoadBidFiles(nodeItem);
                            break;
                        case "清单":
                            string datapath = string.Empty;
                            string configName = string.Empty;
                            string title = string.Empty;
                            // Example: under 招标, an entry named 控制价清单 with no attributes gets
                            // title 控制价清单, data path 清单/控制价 and config name 控制价清单. Under any other
                            // type only 工程量清单 gets defaults, so other names rely on the DataPath,
                            // ConfigName and Title attributes.
                            if (SlnType == "招标")
                            {
                                if (nodeItem.Name == "工程量清单")
                                {
                                    title = "工程量清单";
                                    datapath = "清单/招标";
                                    configName = "招标清单";
                                }
                                else if (nodeItem.Name == "控制价清单")
                                {
                                    title = "控制价清单";
                                    datapath = "清单/控制价";
                                    configName = "控制价清单";
                                }
                            }
                            else
                            {
                                if (nodeItem.Name == "工程量清单")
                                {
                                    title = "工程量清单";
                                    datapath = "清单/投标";
                                    configName = "投标清单";
                                }
                            }
                            // Attributes on the catalog entry override the defaults chosen above.
                            if (nodeItem.Attributes["DataPath"] != null)
                            {
                                datapath = nodeItem.GetValue("DataPath");
                            }
                            if (nodeItem.Attributes["ConfigName"] != null)
                            {
                                configName = nodeItem.GetValue("ConfigName");
                            }
                            if (nodeItem.Attributes["Title"] != null)
                            {
                                title = nodeItem.GetValue("Title");
                            }
                            // A 清单 tab is added only if several checks pass. The data path node
                            // must exist, and its "清单/<element name>" Visible flag must not be
                            // false (missing counts as true). The config child must exist with
                            // 是否导入 equal to True. The catalog entry's own Value must not be false.
                            if (new DataModel(datapath).Node != null)
                            {
                                if (new DataModel("清单/" + new DataModel(datapath).Node.Name).GetValue("Visible", null).ToSafeBoolean(true) &&
                                     new DataModel(datapath).Node.SelectSingleNode(configName) != null && 
                                     new DataModel(datapath).Node.SelectSingleNode(configName).GetValue("是否导入").Equals(bool.TrueString))
                                {
                                    if ((new DataModel("签章/签章文件目录/" + SlnType + "/" + nodeItem.Name).GetValue("Value", null).ToSafeBoolean(true)))
                                    {
                                        string fileName = "工程量清单";
                                        // Without a Name attribute on the data node the default
                                        // file name 工程量清单 is kept. With one, the title is used
                                        // only when the matching 清单 element is visible.
                                        if (new DataModel(datapath).Node.Attributes["Name"] != null)
                                        {
                                            if (new DataModel("清单").Node.SelectSingleNode(new DataModel(datapath).Node.Name + "[@Name='" + title + "']").GetValue("Visible").ToSafeBoolean(true))
                                            {
                                                fileName = title;
                                            }
                                            else
                                            {
                                                fileName = null;
                                            }
                                        }
                                        // Example: a data node whose element name is 招标 and file
                                        // name 工程量清单 gives WordDir/清单/招标/签章工程量清单.pdf.
                                        string path = System.IO.Path.Combine(
                                            GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                                            "清单/" + (new DataModel(datapath).Node.Name), "签章" + fileName + ".pdf");
                                        // Unlike the bid-file path, 清单 tabs are added only when
                                        // the PDF already exists on disk.
                                        if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                                        {
                                            NavBar navbar = new NavBar(path);
                                            navbar.Title = title;
                                            if (nodeItem.Attributes["ReadOnly"] != null)
                                            {
                                                navbar.ReadOnly =
                                                    (new DataModel(nodeItem.GetXPath()).
                                                    GetValue("ReadOnly").ToSafeBoolean(false));//当前节点点是否只读状态
                                            }
                                            else
                                            {
                                                navbar.ReadOnly = false;
                                            }
                                            // Each added tab becomes CurrNavBar, so after loading
                                            // it refers to the last tab added.
                                            CurrNavBar = navbar;
                                            _tabItems.Add(navbar);
                                        }
                                    }
                                }
                            }
                            continue;
                    }
                }
            }
            /// <summary>
            /// 加载文件
            /// </summary>
            /// <param name="nodeItem"></param> 
            public void LoadBidFile(XmlNode nodeItem)
            {
                // Works out the PDF path and tab name for one bid entry, then hands them to
                // LoadFileNodes.
                string wordName = "";
                string title = string.Empty;
                string dataPath = "";
                string fileName = string.Empty;
                // For 投标 solutions each entry has its own folder, and the tab name follows the
                // Title attribute or the node name. Other types share a 示范文本/<type> folder with
                // title 招标书, and the tab name comes from the Name attribute or defaults to 招标文件.
                if (GEB7ServiceManager.SlnService.SlnType.Equals(SlnEnum.投标))
                {
                    wordName = "示范文本/" + GEB7ServiceManager.SlnService.SlnType + "/" + nodeItem.Name;
                    dataPath = "示范文本/" + nodeItem.Name;
                    if (nodeItem.Attributes["Title"] != null)
                    {
                        title = nodeItem.GetValue("Title");
                    }
                    else
                    {
                        title = nodeItem.Name;
                    }
                    fileName = title;
                }
                else
                {
                    wordName = "示范文本/" + GEB7ServiceManager.SlnService.SlnType;
                    dataPath = "示范文本";
                    title = "招标书";
                    if (nodeItem.Attributes["Name"] != null)
                    {
                        fileName = nodeItem.GetValue("Name");
                    }
                    else
                    {
                        fileName = "招标文件";
                    }
                }
                // FileName changes only the PDF name looked up on disk. The tab name in fileName
                // was already fixed above.
                if (nodeItem.Attributes["FileName"] != null)
                {
                    title = nodeItem.GetValue("FileName");
                }

                string path = "";
                // Candidates are tried in order: the merged 投标书.pdf or <wordName>/<title>.pdf,
                // then <dataPath>/<title>.pdf, then 示范文本/<title>.pdf. The last one is kept whether
                // or not it exists.
                if (nodeItem.GetValue("IsMerge") == "True")
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", "投标书.pdf"));
                }
                else
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, wordName, title + ".pdf"));
                }
                if (!File.Exists(path))
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dataPath, title + ".pdf"));
                }
                if (!File.Exists(path))
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", title + ".pdf"));
                }
                // The 答疑对比表 entry ignores the search above and always uses 答疑文件/答疑文件.pdf with the
                // tab name 答疑文件.
                if (nodeItem.Name.Equals("答疑对比表"))
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "答疑文件", "答疑文件.pdf"));
                    LoadFileNodes(nodeItem, path, "答疑文件");
                }
                else
                {
                    LoadFileNodes(nodeItem, path, fileName);
                }
            }
            /// <summary>
            /// 添加文件页签
            /// </summary>
            /// <param name="nodeItem"></param>
            /// <param name="pdfPath"></param>
            /// <param name="FileName"></param>
            private void LoadFileNodes(XmlNode nodeItem, string pdfPath, string FileName)
            {
                // Only an empty path is rejected, and the file's existence is not checked here.
                // TabControl_SelectionChanged checks it before opening, but the constructor's
                // first-tab open does not.
                if (!string.IsNullOrEmpty(pdfPath))
                {
                    // Adding any bid tab makes the workbench pad visible.
                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPadVisible = true;
                    NavBar navbar = new NavBar(pdfPath);
                    navbar.Title = FileName;
                    if (nodeItem.Attributes["ReadOnly"] != null)
                    {
                        navbar.ReadOnly = (new DataModel(nodeItem.GetXPath()).GetValue("ReadOnly").ToSafeBoolean(false));
                    }
                    else
                    {
                        navbar.ReadOnly = false;
                    }

                    // The new tab becomes current, matching the 清单 path in LoadFile.
                    CurrNavBar = navbar;
                    _tabItems.Add(navbar);
                }
            }
            /// <summary>
            /// 指定加载的招标文件的示例
            /// </summary>
            /// <param name="nodeOfConfig"></param>
            public void LoadBidFiles(XmlNode nodeOfConfig)
            {
                // An entry with children and no IsMerge value is expanded into one tab per child.
                // Otherwise, including when IsMerge is set, the entry itself becomes a single tab.
                if ((nodeOfConfig.ChildNodes.Count > 0) && string.IsNullOrEmpty(nodeOfConfig.GetValue("IsMerge")))
                {
                    foreach (XmlNode item in nodeOfConfig.ChildNodes)
                    {
                        // A child without a Visible attribute is always loaded. When the attribute
                        // exists, a value that is not readable as true skips the child.
                        if (item.Attributes["Visible"] == null || ((new DataModel(item.GetXPath()).GetValue("Visible", null).ToSafeBoolean(false))))
                        {
                            LoadBidFile(item);
                        }
                    }
                }
                else
                {
                    LoadBidFile(nodeOfConfig);
                }
            }
            #endregion
        }
        /// <summary>
        /// Created once in the constructor and shared with the selection handler.
        /// </summary>
        Model model;
        public SignaturePad()
        {
            InitializeComponent();
            // Building the Model loads the tabs, or shows the progress pad, before the DataContext
            // is set.
            model = new Model("");
            DataContext = model;
            // The first tab is opened eagerly, so the viewer shows a document before the user
            // selects anything.
            if (model.TableItems.Count > 0)
            {
                model.CurrNavBar = model.TableItems[0];
                model.CurrNavBar.Viewer = DocumentHelper.OpenFile(model.TableItems[0].FilePath, model.TableItems[0].ReadOnly);
            }
        }


        /// <summary>
        /// Rebinds CurrNavBar to the selected tab and opens a fresh viewer for it, so each
        /// selection reopens the file.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The work is queued on the dispatcher, so it runs after the TabControl has finished
            // updating its selection.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var tabcontrol = sender as TabControl;
                var tabitem = tabcontrol.SelectedItem as NavBar;
                // If the selection was cleared, for example when TableItems was replaced, the
                // previous current tab is selected again instead of leaving the pad empty.
                if (tabcontrol.SelectedItem == null && model.CurrNavBar != null)
                {
                    tabitem = model.CurrNavBar;
                    tabcontrol.SelectedItem = tabitem;
                }
                model.CurrNavBar = tabitem;
                if (tabitem != null && File.Exists(tabitem.FilePath))
                {
                    model.CurrNavBar.Viewer = DocumentHelper.OpenFile(tabitem.FilePath, tabitem.ReadOnly);
                }
            }));
            // Marking the event handled stops this routed SelectionChanged from bubbling to outer
            // selector controls.
            e.Handled = true;
        }

    }
}
