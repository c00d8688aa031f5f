/*
 * Shows the current solution's PDF documents in a window, with a navigation tree on the left and
 * tabs on the right, and lets the user export or print the shown file. When it is built, Model
 * reads the config under 签章/签章文件目录/<solution type> and turns each enabled entry into an Outline
 * tree node plus a keyed group of NavBar tabs in DirOfTableItems. Selecting a tree node looks its
 * target up in that dictionary, swaps the group into TableItems and opens the first file in a
 * viewer. Switching tabs moves CurrNavBar, which export and print act on. Closing clears the
 * workbench pad reference and the "BidDocument" cache entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml;
using DALMELIO.Core;
using System.Collections.ObjectModel;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using DALMELIO.Core.Documents;
namespace DALMELIO.BidDocument.WorkPad
{
    /// <summary>
    /// BidDocument.xaml 的交互逻辑
    /// </summary>
    public partial class BidDocumentPad : Window
    {
        /// <summary>
        /// The single Model this window binds to; every event handler reads or replaces its
        /// CurrNavBar and TableItems.
        /// </summary>
        Model model;
        /// <summary>
        /// Builds the Model, which reads the config and fills the outline at once, then binds the
        /// window to it.
        /// </summary>
        public BidDocumentPad()
        {
            InitializeComponent();
            model = new Model("");
            this.DataContext = model;
            var type = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
            if ((GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标) && (model.TableItems == null))
            {
                model.TableItems = new ObservableCollection<NavBar>();
            }
        }
        /// <summary>
        /// View model of the window. Its constructor builds Nodes (the tree entries) and
        /// DirOfTableItems (the tab groups each entry opens). The other properties track what is on
        /// screen and raise change notices through DataModel.SetProperty.
        /// </summary>
        class Model : DataModel
        {
            public string ProjectInfo
            {
                get
                {
                    return projectInfo;
                }
                set
                {
                    base.SetProperty(ref projectInfo, value, "ProjectInfo");
                }
            }
            /// <summary>
            /// Header text shown until the constructor loads 项目信息 or a selection replaces it.
            /// </summary>
            private string projectInfo = "建设项目招标文件20170629";
            public UserControl Word
            {
                get
                {
                    return _word;
                }
                set
                {
                    base.SetProperty(ref _word, value, "Word");
                }
            }
            private UserControl _word;
            /// <summary>
            /// Tree entries. InitNodes replaces this list as a whole, because a List gives no
            /// notice when items change and only the Nodes setter notifies.
            /// </summary>
            private List<Outline> _nodes = new List<Outline>();
            /// <summary>
            /// 当前导航栏
            /// </summary>
            private NavBar _currNavBar = new NavBar("");
            /// <summary>
            /// 同目录下的所有导航栏明细
            /// </summary>
            private ObservableCollection<NavBar> _tabItems = new ObservableCollection<NavBar>();

            /// <summary>
            /// Maps each Outline.target to the tabs it opens. Keys are added with Dictionary.Add,
            /// so a second entry under the same key throws ArgumentException; the constructor
            /// catches it and InitNodes stops. In 招标 mode the 工程量清单 entry appends to the "招标书"
            /// group instead of adding a key, so that key must already exist.
            /// </summary>
            public Dictionary<string, ObservableCollection<NavBar>> DirOfTableItems = new Dictionary<string, ObservableCollection<NavBar>>();
 
            /// <summary>
            /// The path argument goes to DataModel; the window passes "". The steps run in order:
            /// header text, then the outline and tab groups, then 是否已签章 under 发布标书 is written as
            /// "True" with isUpdateSignature off. Any exception is only logged, so the window still
            /// opens with whatever was built before the failure, and the later steps are skipped.
            /// </summary>
            public Model(string path) : base(path)
            {
                try
                {
                    projectInfo = new DataModel("基本信息").GetValueAsString("项目信息");
                    InitNodes();
                    var dataNode = new DataModel("发布标书");
                    dataNode.SetValue("是否已签章", bool.TrueString, isUpdateSignature: false);
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("BidDocument:" + ex.Message+"     "+ex.InnerException);
                }
            }

            /// <summary>
            /// Walks the children of 签章/签章文件目录/&lt;solution type&gt;, and each child whose Value
            /// reads true becomes tree entries and tab groups. For each child it picks defaults by
            /// solution type and node name, lets the node's attributes override them, then branches
            /// on the resulting kind. Children are handled in document order, which matters because
            /// a 招标 工程量清单 joins the "招标书" group made by an earlier child.
            /// </summary>
            private void InitNodes()
            {
                
                // The old list is cleared and Nodes is reassigned only at the end, so a failure
                // partway leaves the tree empty rather than half built.
                Nodes.Clear();
                List<Outline> outline = new List<Outline>();
                var type = GEB7ServiceManager.SlnService.SlnType.ToString();
                var dataModel = new DataModel(string.Concat("签章/签章文件目录/", type));
                XmlNodeList signFileNodes = dataModel.Node.ChildNodes;

                string filename = string.Empty;
                string dataPath = string.Empty;
                string configNode = string.Empty;
                string fileType = string.Empty;
                string currFileName = string.Empty;
                    // One Outline shared by all children; it is filled and added only in the 答疑
                    // branch.
                    Outline navBar = new Outline();
                foreach (XmlNode node in signFileNodes)
                {
                    // Reset for each child so no value carries over from the previous node.
                    filename = "";
                    dataPath = "";
                    configNode = "";
                    fileType = "";
                    currFileName = "";
                    if (node.GetValue("Value").ToSafeBoolean(false))
                    {
                        // 投标 defaults: the file is named after the node under 示范文本/投标/商务标, and
                        // 工程量清单 points to 清单/投标 with config node 投标清单.
                        if (GEB7ServiceManager.SlnService.SlnType.Equals(SlnEnum.投标))
                        {
                            dataPath = @"示范文本/投标/商务标";
                            filename = node.Name;
                            if (node.Name.Equals("工程量清单"))
                            {
                                configNode = @"投标清单";
                                dataPath = @"清单/投标";
                                fileType = "工程量清单";
                            }
                        }
                        else
                        {
                            // Any other solution type uses the 招标 defaults: the file is 招标书, and
                            // the two list nodes point at 清单/招标 or 清单/控制价 with their own config
                            // node names.
                            dataPath = @"示范文本/招标";
                            filename = @"招标书";
                            if (node.Name.Equals("工程量清单"))
                            {
                                fileType = "工程量清单";
                                dataPath = @"清单/招标";
                                configNode = "招标清单";
                            }
                            else if (node.Name.Equals("控制价清单"))
                            {
                                dataPath = @"清单/控制价";
                                configNode = "控制价清单";
                                fileType = "工程量清单";
                            }
                        }
                        // The kind decides the branch below. 示范文本 is 标书, or 答疑 when the solution
                        // is an answer file; every other node name is 清单. A Type attribute
                        // overrides all of these.
                        if (node.Name.Equals("示范文本") && !GEB7ServiceManager.SlnService.IsAnswerFile)
                        {
                            currFileName = "标书";
                        }
                        else if (node.Name.Equals("示范文本") && GEB7ServiceManager.SlnService.IsAnswerFile)
                        {
                            currFileName = "答疑";
                        }
                        else
                        {
                            currFileName = "清单";
                        }
                        // Each attribute that is present replaces the default picked above. For
                        // example, a 投标 工程量清单 node with Title="X" keeps dataPath 清单/投标 and config
                        // 投标清单 but uses fileType X, so its file is WordDir/清单/投标/签章X.pdf.
                        if (node.Attributes["Type"] != null)
                        {
                            currFileName = node.GetValue("Type");
                        }
                        if (node.Attributes["FileName"] != null)
                        {
                            filename = node.GetValue("FileName");
                        }
                        if (node.Attributes["DataPath"] != null)
                        {
                            dataPath = node.GetValue("DataPath");
                        }
                        if (node.Attributes["ConfigName"] != null)
                        {
                            configNode = node.GetValue("ConfigName");
                        }
                        if (node.Attributes["Title"] != null)
                        {
                            fileType = node.GetValue("Title");
                        }

                        switch (currFileName)
                        {
                            case "标书":
                                // 标书 entries are built only for a 招标 solution that is not an
                                // answer file, or for 投标; otherwise this child adds nothing.
                                if ((type.Equals(SlnEnum.招标.ToString()) && !GEB7ServiceManager.SlnService.IsAnswerFile) || type.Equals(SlnEnum.投标.ToString()))
                                {
                                    InitMenus(node, outline);
                                }
                                break;
                            case "答疑":
                                if (type.Equals(SlnEnum.招标.ToString()) && GEB7ServiceManager.SlnService.IsAnswerFile)
                                {
                                    // Looks for 招标书.pdf under 示范文本/<solution type> and falls back
                                    // to 示范文本 when that folder is missing. The file itself is not
                                    // checked here; a missing PDF only means the viewer is not
                                    // opened later.
                                    string path2 = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本/" + GEB7ServiceManager.SlnService.SlnType));
                                    if (!Directory.Exists(path2))
                                    {
                                        path2 = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本"));
                                    }
                                    filename = Path.Combine(path2, "招标书.pdf");
                                    ObservableCollection<NavBar> coll3 = new ObservableCollection<NavBar>();
                                    NavBar nav3 = new NavBar(filename);
                                    nav3.Title = "招标书";
                                    coll3.Add(nav3);
                                    DirOfTableItems.Add("招标书", coll3);
                                    // The tree label is 答疑文件 followed by the file's creation time
                                    // in short date form; the entry opens the "招标书" group added
                                    // just above.
                                    navBar.title = "答疑文件" + Directory.GetCreationTime(filename).ToShortDateString();
                                    navBar.target = "招标书";
                                    outline.Add(navBar);
                                }
                                break;
                            case "清单":
                                // All five checks must pass: the data node at dataPath exists;
                                // 清单/<its name> is not marked Visible false, where a missing value
                                // counts as true; the config child named configNode exists; its
                                // 是否导入 is exactly "True"; and this config node's Value is exactly
                                // "True". The last two are case-sensitive compares against
                                // bool.TrueString.
                                if (new DataModel(dataPath).Node != null && new DataModel("清单/" + new DataModel(dataPath).Node.Name).GetValue("Visible").ToSafeBoolean(true) && new DataModel(dataPath).Node.SelectSingleNode(configNode) != null && new DataModel(dataPath).Node.SelectSingleNode(configNode).GetValue("是否导入").Equals(bool.TrueString) && node.GetValue("Value").Equals(bool.TrueString))
                                {
                                    // When 清单/<name> has a Name attribute, visibility comes from
                                    // the 清单 child with that element name whose Name equals
                                    // fileType. Without the attribute this check passes.
                                    if (new DataModel("清单/" + new DataModel(dataPath).Node.Name).Node.Attributes["Name"] == null || new DataModel("清单").Node.SelectSingleNode(new DataModel(dataPath).Node.Name + "[@Name='" + fileType + "']").GetValue("Visible").ToSafeBoolean(true))
                                    {
                                        // A 控制价 list gets its own group keyed 控制价清单. With the 招标
                                        // defaults the file is WordDir/清单/控制价/签章工程量清单.pdf, the
                                        // same file GetPdfFiles collects.
                                        if (node.Name.Equals("控制价清单") && node.GetValue("Value").Equals(bool.TrueString) && new DataModel(dataPath).Node.SelectSingleNode(configNode) != null && new DataModel(dataPath).Node.SelectSingleNode(configNode).GetValue("是否导入").Equals(bool.TrueString))
                                        {
                                            filename = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dataPath, "签章" + fileType + ".pdf"));
                                            ObservableCollection<NavBar> coll2 = new ObservableCollection<NavBar>();
                                            NavBar nav2 = new NavBar(filename);
                                            nav2.Title = "控制价";
                                            coll2.Add(nav2);
                                            DirOfTableItems.Add("控制价清单", coll2);
                                            Outline nav = new Outline();
                                            nav.title = "控制价";
                                            nav.target = "控制价清单";
                                            outline.Add(nav);
                                        }
                                        // In 投标 each list that passes gets its own group keyed by
                                        // fileType, so two lists with the same title collide on
                                        // Add.
                                        if (type.Equals(SlnEnum.投标.ToString()))
                                        {
                                            filename = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dataPath, "签章" + fileType + ".pdf"));
                                            ObservableCollection<NavBar> coll = new ObservableCollection<NavBar>();
                                            NavBar nav2 = new NavBar(filename);
                                            nav2.Title = fileType;
                                            coll.Add(nav2);
                                            DirOfTableItems.Add(fileType, coll);
                                            Outline nav = new Outline();
                                            nav.title = fileType;
                                            nav.target = fileType;
                                            outline.Add(nav);
                                        }
                                        else if (node.Name.Equals("工程量清单"))
                                        {
                                            // In 招标 the 工程量清单 PDF is added as a second tab to the
                                            // existing "招标书" group and gets no tree entry. If no
                                            // earlier child created that key, the lookup throws
                                            // KeyNotFoundException and the constructor's catch
                                            // ends the build.
                                            filename = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dataPath, "签章" + fileType + ".pdf"));
                                            ObservableCollection<NavBar> coll = DirOfTableItems["招标书"];
                                            NavBar nav = new NavBar(filename);
                                            nav.Title = fileType;
                                            coll.Add(nav);
                                        }
                                    }
                                }
                                break;
                            default:
                                // 其他暂时不处理
                                break;
                        }

                    }
                }
                // Assigning through the setter raises the Nodes change notice, which is how the
                // tree receives the new list.
                Nodes = outline;
            }

            /// <summary>
            /// A 标书 node stands either for one document or for a group. With children, each visible
            /// child becomes its own entry; a child with no Visible attribute counts as visible,
            /// and otherwise its Visible value is read through a DataModel at its XPath, defaulting
            /// to false. A node without children becomes a single entry.
            /// </summary>
            private void InitMenus(XmlNode nodeOfConfig, List<Outline> nodes)
            {
                if (nodeOfConfig.ChildNodes.Count > 0)
                {
                    foreach (XmlNode node in nodeOfConfig.ChildNodes)
                    {
                        if (node.Attributes["Visible"] == null || new DataModel(node.GetXPath()).GetValue("Visible").ToSafeBoolean(false))
                        {
                            InitMenu(node, nodes);
                        }
                    }
                }
                else
                {
                    InitMenu(nodeOfConfig, nodes);
                }
            }

            /// <summary>
            /// Resolves one document's PDF path and adds its tab group and tree entry. In 投标 the
            /// node name is both the subfolder and the key: a node 商务标 with no attributes gives
            /// WordDir/示范文本/投标/商务标/商务标.pdf under key 商务标. In 招标 every entry is keyed "招标书", so a 标书
            /// node with two visible children throws on the second Add.
            /// </summary>
            private void InitMenu(XmlNode nodeItem, List<Outline> nodes)
            {
                string dataPath = "";
                string filename = string.Empty;
                if (GEB7ServiceManager.SlnService.SlnType.Equals(SlnEnum.投标))
                {
                    dataPath = nodeItem.Name;
                    filename = nodeItem.Name;
                    if (nodeItem.Attributes["Title"] != null)
                    {
                        filename = nodeItem.GetValue("Title");
                    }
                }
                else
                {
                    filename = @"招标书";
                    dataPath = "";
                }
                if (nodeItem.Attributes["FileName"] != null)
                {
                    filename = nodeItem.GetValue("FileName");
                }
                // The folder lookup tries three places in turn: 示范文本/<solution type>/<dataPath>,
                // then 示范文本/<dataPath>, then 示范文本 itself. The last is used even if it does not
                // exist either, and the PDF is not checked.
                string path2 = @"示范文本/" + GEB7ServiceManager.SlnService.SlnType;
                string curDir = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path2, dataPath));
                if (!Directory.Exists(curDir))
                {
                    path2 = "示范文本";
                    curDir = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", dataPath));
                }
                if (!Directory.Exists(curDir))
                {
                    path2 = "示范文本/";
                    curDir = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path2));
                }
                string target = Path.GetFullPath(Path.Combine(curDir, filename + ".pdf"));
                // For 招标, dataPath stays empty during the folder lookup and is set only now, so
                // the key matches the "招标书" group that InitNodes' 工程量清单 branch appends to.
                if (GEB7ServiceManager.SlnService.SlnType.Equals(SlnEnum.招标)) { dataPath = "招标书"; }

                ObservableCollection<NavBar> coll = new ObservableCollection<NavBar>();
                NavBar nav = new NavBar(target);
                nav.Title = filename;
                coll.Add(nav);
                DirOfTableItems.Add(dataPath, coll);
                Outline nav2 = new Outline();
                nav2.title = filename;
                nav2.target = dataPath;
                nodes.Add(nav2);
            }

            public List<Outline> Nodes
            {
                get
                {
                    return _nodes;
                }
                set
                {
                    base.SetProperty(ref _nodes, value, "Nodes");
                }
            }
            /// <summary>
            /// The document that export and print act on. It starts as a NavBar with an empty path,
            /// which File.Exists rejects, so both buttons do nothing until a selection sets a real
            /// one. TabControl_SelectionChanged can also set it to null.
            /// </summary>
            public NavBar CurrNavBar
            {
                get
                {
                    return _currNavBar;
                }
                set
                {
                    base.SetProperty(ref _currNavBar, value, "CurrNavBar");
                }
            }

            /// <summary>
            /// The tab group now shown. TreeView_SelectedItemChanged assigns the very collection
            /// stored in DirOfTableItems, so changes made through it also change the stored group.
            /// </summary>
            public ObservableCollection<NavBar> TableItems
            {
                get
                {
                    return _tabItems;
                }
                set
                {
                    base.SetProperty(ref _tabItems, value, "TableItems");
                }
            }
        }
        /// <summary>
        /// One tab: a file path, its title and the control that shows it. Title and FilePath raise
        /// no change notice, so changes made after binding are not announced; IsSelected and Viewer
        /// do notify. The viewer starts as an empty UserControl and is replaced only when the file
        /// exists.
        /// </summary>
        public class NavBar : DataModel
        {
            public string Title { get; set; }
            private bool isselected = false;
            public bool IsSelected
            {
                get { return isselected; }
                set { SetProperty(ref isselected, value, "IsSelected"); }
            }
            private UserControl _viewer = new UserControl();
            public UserControl Viewer
            {
                get
                {
                    return _viewer;
                }
                set
                {
                    base.SetProperty(ref _viewer, value, "Viewer");
                }
            }
            public string FilePath { get; set; }
            public NavBar(string path) : base(null)
            {
                FilePath = path;
            }
        }
        private void buttonExprot_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = false;
            try
            {
                //导出
                if (model.CurrNavBar != null && File.Exists(model.CurrNavBar.FilePath))
                {
                    var saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "pdf|*.pdf";
                    var slnName = GEB7ServiceManager.SlnService.CurrentSln.SlnName;
                    saveFileDialog.FileName = string.Format("{0}-{1}", slnName, Path.GetFileName(model.CurrNavBar.FilePath));
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // File.Copy without overwrite throws when the target exists, so the file
                        // the user chose to replace is deleted first, unless it is the source itself.
                        bool samePath = string.Equals(Path.GetFullPath(model.CurrNavBar.FilePath), Path.GetFullPath(saveFileDialog.FileName), StringComparison.OrdinalIgnoreCase);
                        if (!samePath && File.Exists(saveFileDialog.FileName))
                        {
                            File.Delete(saveFileDialog.FileName);
                        }
                        if (!samePath)
                            File.Copy(model.CurrNavBar.FilePath, saveFileDialog.FileName);
                        isOk = true;
                    }

                }
                if (isOk)
                {
                    System.Windows.Forms.MessageBox.Show("文件导出成功", "温馨提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("文件导出失败，原因：" + ex.Message, "错误信息", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

            }
        }

        /// <summary>
        /// Prints the current document through DocumentHelper with DocType.Biao; the click is
        /// ignored when there is no current file on disk.
        /// </summary>
        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            //打印
            if (model.CurrNavBar != null && File.Exists(model.CurrNavBar.FilePath))
            {
                DocumentHelper.PrintFile(model.CurrNavBar.FilePath, DocType.Biao);
            }
        }

        /// <summary>
        /// Selects the first tree item and then its first child, so a document opens without a
        /// click; each selection runs TreeView_SelectedItemChanged. ContainerFromIndex returns null
        /// for items whose containers are not generated yet, and then that step is skipped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (treeview1.Items.Count > 0)
            {
                if((treeview1.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem itemOne) && treeview1.Items.Count > 0)
                {
                    itemOne.IsSelected = true;
                    if ((itemOne.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem itemtwo))
                    {
                        itemtwo.IsSelected = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// The work is posted to the dispatcher so it runs after the selection change has finished.
        /// The selected Outline's target picks the tab group, its first tab becomes current and
        /// selected, the header text becomes the target, and the file opens with identification and
        /// the stroke button on. A target missing from DirOfTableItems, an empty group or a null
        /// selection throws and is only logged.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var outline = (sender as TreeView).SelectedItem as Outline;
                    if(outline.target == null) { return; }
                    model.TableItems = model.DirOfTableItems[outline.target];
                    model.CurrNavBar = model.TableItems[0];
                    model.CurrNavBar.IsSelected = true;
                    model.ProjectInfo = outline.target;
                    if (File.Exists(model.CurrNavBar.FilePath))
                    {
                        model.CurrNavBar.Viewer = DocumentHelper.OpenFile(model.CurrNavBar.FilePath, isIdentify: true, isShowStrokeButton: true);
                    }
                    // Makes sure a tab is shown when the new group arrives with none selected.
                    if (tablecontrol.SelectedIndex == -1 && tablecontrol.Items.Count > 0)
                    {
                        tablecontrol.SelectedIndex = 0;
                    }
                    // With a single tree entry there is nothing to navigate, so the tree is
                    // collapsed; Image_MouseDown can show it again.
                    if (this.treeview1.HasItems == true && this.treeview1.Items.Count == 1)
                    {
                        this.treeview1.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("BidDocument_左侧树选择改变事件:" + ex.Message + "     " + ex.InnerException);
                }
            }));
            // Marks the routed event handled so ancestors do not also react; the posted work still
            // runs.
            e.Handled = true;
        }
        /// <summary>
        /// Follows tab switches: the selected NavBar becomes current, its title becomes the header
        /// text, and its file opens with DocumentHelper's default options. When the selection is
        /// not a NavBar, CurrNavBar becomes null, which export and print check for.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var nav = (sender as TabControl).SelectedItem as NavBar;
                model.CurrNavBar = nav;
                if (nav != null)
                {
                    model.ProjectInfo = nav.Title;
                    if (File.Exists(nav.FilePath))
                    {
                        model.CurrNavBar.Viewer = DocumentHelper.OpenFile(nav.FilePath);
                    }
                }
            }));
            // SelectionChanged bubbles, so marking it handled keeps it from reaching ancestors of
            // the TabControl.
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the tree between Visible and Collapsed; any other state, such as Hidden, counts
        /// as not visible and shows it.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.treeview1.Visibility == Visibility.Visible)
            {
                this.treeview1.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.treeview1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Clears the workbench's ModelWorkbenchPad when it holds any BidDocumentPad, not only this
        /// one, then closes; Window_Closed then removes the cache entry.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad != null && GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is BidDocumentPad)
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
            }
            this.Close();
        }

        /// <summary>
        /// Runs on every close, including closes that do not come from the close button, and drops
        /// the "BidDocument" cache entry; a missing key is skipped.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {

            if (GEB7ServiceManager.WorkBenchService.Cache.ContainsKey("BidDocument"))
            {
                GEB7ServiceManager.WorkBenchService.Cache["BidDocument"] = null;
                GEB7ServiceManager.WorkBenchService.Cache.Remove("BidDocument");
            }
        }


        /// <summary>
        /// Collects, in a fixed order, the paths of the solution's PDFs that exist on disk by
        /// appending each to a comma-separated string and splitting at the end. For 招标: the current
        /// 招标书, one 招标书 from each folder under history, the signed 控制价 list and 标底文件.pdf. For 投标:
        /// each visible child of 签章/签章文件目录/投标/示范文本 as &lt;name&gt;/&lt;name&gt;.pdf, then the
        /// signed 投标 list.
        /// </summary>
        static string[] GetPdfFiles()
        {
            string pdfpaths = string.Empty;
            // The solution type's text serves as the folder name under 示范文本 and 清单.
            var bidOrcancel = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
            string tempPath = "";
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
            {
                tempPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", bidOrcancel, "招标书.pdf");
                if (File.Exists(tempPath))
                {
                    pdfpaths += tempPath + ",";
                }
                string hisDir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "history");
                if (Directory.Exists(hisDir))
                {
                    // EnumerateDirectories returns paths that already include hisDir; when WordDir
                    // is absolute, Path.Combine keeps such a rooted path unchanged, so each
                    // candidate is <folder>/招标书.pdf.
                    foreach (var d in Directory.EnumerateDirectories(hisDir))
                    {
                        tempPath = Path.Combine(Path.Combine(hisDir, d), "招标书.pdf");
                        if (File.Exists(tempPath))
                        {
                            pdfpaths += tempPath + ",";
                        }
                    }
                }
                tempPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "控制价", "签章工程量清单.pdf");
                if (File.Exists(tempPath))
                {
                    pdfpaths += tempPath + ",";
                }
                tempPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "标底文件.pdf");
                if (File.Exists(tempPath))
                {
                    pdfpaths += tempPath + ",";
                }
            }
            else
            {
                var node = new DataModel("签章/签章文件目录/投标/示范文本").Node.ChildNodes;
                for (int i = 0; i < node.Count; i++)
                {
                    // A child with no Visible attribute is included; otherwise its Visible value
                    // is read through a DataModel at its XPath.
                    if (node[i].Attributes["Visible"] == null || new DataModel(node[i].GetXPath()).GetValueAsBoolean("Visible"))
                    {
                        var dirname = node[i].Name;
                        tempPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", bidOrcancel, dirname, dirname + ".pdf");
                        if (File.Exists(tempPath))
                        {
                            pdfpaths += tempPath + ",";
                        }
                    }
                }
                tempPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", bidOrcancel, "签章工程量清单.pdf");
                if (File.Exists(tempPath))
                {
                    pdfpaths += tempPath + ",";
                }
            }
            // The trailing comma is removed before splitting. If no file was found the string is
            // empty, and Split on an empty string returns one empty element, not an empty array.
            return pdfpaths.TrimEnd(",", StringComparison.Ordinal).Split(',');
        }

    }
}
