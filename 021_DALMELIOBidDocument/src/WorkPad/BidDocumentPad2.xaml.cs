/*
 * Shows the tender documents of the current solution: a tree of PDF entries, and tabs for the
 * entry that is selected. Building Model does all the loading. It reads the project info, collects
 * PDF paths through GetPdfFiles, turns them into ordered Outline nodes, and writes the signed
 * flag. Selecting a tree node clears TableItems, fills it with NavBar tabs and sets CurrNavBar.
 * Selecting a tab opens its file into that tab's Viewer. Export copies the file of the selected
 * tree node, and print uses CurrNavBar. Almost every step branches on whether the solution type is
 * FHGCZB.
 */
namespace DALMELIO.BidDocument.WorkPad
{
    using DALMELIO.Core;
    using DALMELIO.Core.Util;
    using DALMELIO.Core.Documents;
    using DALMELIO.Core.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.CodeDom.Compiler;

    #region 招标书视图

    /// <summary>
    /// 招标书视图
    /// </summary>
    /// <filename>BidDocumentPad2.xaml.cs</filename> 
    public partial class BidDocumentPad2 : Window
    {
        #region Fileds

        /// <summary>
        /// The window's view model, and also its DataContext. The tree, tab and button handlers all
        /// read or change its CurrNavBar and TableItems.
        /// </summary>
        private Model model;

        #endregion

        #region 构造

        /// <summary>
        /// Initializes a new instance of the <see cref="BidDocumentPad2" /> class.
        /// </summary>
        public BidDocumentPad2()
        {
            InitializeComponent();
            // The Model constructor scans files and writes data, so the tree nodes exist before
            // the DataContext is set.
            model = new Model("");
            this.DataContext = model;
            // For FHGCZB, TreeView_SelectedItemChanged calls Clear and Add on TableItems, so the
            // collection must exist.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.FHGCZB
                && model.TableItems == null)
            {
                model.TableItems = new ObservableCollection<NavBar>();
            }
        }
        #endregion

        #region 招标文件
        /// <summary>
        /// 获取表格文件
        /// </summary>
        /// <returns></returns>
        private static string[] GetPdfFiles()
        {
            // Every path found is appended with a trailing comma, giving one comma-joined string
            // that is split at the end.
            var path = string.Empty;
            var currentslntype = GEB7ServiceManager.SlnService.SlnType.ToSafeString();

            var bidFile = "";
            // FHGCZB collects its files in this order: the tender PDF under WordDir/示范文本/<type>,
            // then 招标书.pdf from each subfolder of WordDir/history, then the control price list
            // under 控制价, then the base list under 清单. InitNodes places its entries according to
            // this order.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.FHGCZB)
            {
                #region 发布标书中的文件信息FHGCZB
                bidFile = Path.Combine(
                        GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                        "示范文本", currentslntype, "招标书.pdf");
                if (File.Exists(bidFile))
                {
                    path = path + bidFile + ",";
                }

                //获取答疑文件
                var answerFileDir = Path.Combine(
                    GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                    "history");
                if (Directory.Exists(answerFileDir))
                {
                    // Each subfolder of history that holds a 招标书.pdf adds one entry. Subfolders
                    // without that file are skipped.
                    var files = Directory.EnumerateDirectories(answerFileDir);
                    foreach (var file in files)
                    {
                        bidFile = Path.Combine(Path.Combine(answerFileDir, file), "招标书.pdf");
                        if (File.Exists(bidFile))
                        {
                            path = path + bidFile + ",";
                        }
                    }
                }
                //加载控制价清单
                bidFile = Path.Combine(
                              GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                              "控制价", "签章工程量清单.pdf");
                if (File.Exists(bidFile))
                {
                    path = path + bidFile + ",";
                }
                //加载标底清单
                bidFile = Path.Combine(
                              GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                              "清单", "标底文件.pdf");
                if (File.Exists(bidFile))
                {
                    path = path + bidFile + ",";
                } 
                #endregion 
            }
            else
            {
                #region 发布标书中的文件信息DZKJZB
                //导入签章书中的文件信息
                var docProviders = new DataModel("签章/签章文件目录/投标/示范文本").Node.ChildNodes;
                for (int ni = 0; ni < docProviders.Count; ni++)
                {
                    //支账号控制（根据签章信息控制是否可用）
                    if (docProviders[ni].Attributes["Visible"] != null)
                    {
                        if (!new DataModel(docProviders[ni].GetXPath()).GetValueAsBoolean("Visible"))
                        {
                            continue;
                        }
                    }

                    var file = docProviders[ni].Name;
                    bidFile = Path.Combine(
                         new[] { GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", currentslntype, file, file + ".pdf" });
                    if (File.Exists(bidFile))
                    {
                        path = path + bidFile + ",";
                    }
                }
                //导入签章清单信息
                bidFile = Path.Combine(
                          GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                          "清单", currentslntype, "签章工程量清单.pdf");
                if (File.Exists(bidFile))
                {
                    path = path + bidFile + ",";
                }
                #endregion 
            }


            // When no file exists the joined string is empty, and the split can give an empty
            // entry. InitNodes skips that entry with its IsNullOrEmpty check.
            return path.TrimEnd(",", StringComparison.Ordinal).Split(',');
        }
        #endregion

        #region 控制价
        /// <summary>
        /// 获取表格文件
        /// </summary>
        /// <returns></returns>
        private static string[] GetControlPricePdfFiles()
        {
            // Uses the same comma-joined scheme as GetPdfFiles, but only for the tender PDF under
            // 示范文本/招标 and the 招标书.pdf of each history subfolder.
            var path = string.Empty;

            var bidFile = Path.Combine(
                          GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                          "示范文本/招标", "招标书.pdf");
            if (File.Exists(bidFile))
            {
                path = path + bidFile + ",";
            }

            //获取答疑文件
            var answerFileDir = Path.Combine(
                GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                "history");
            if (Directory.Exists(answerFileDir))
            {
                var files = Directory.EnumerateDirectories(answerFileDir);
                foreach (var file in files)
                {
                    bidFile = Path.Combine(Path.Combine(answerFileDir, file), "招标书.pdf");
                    if (File.Exists(bidFile))
                    {
                        path = path + bidFile + ",";
                    }
                }
            }

            return path.TrimEnd(",", StringComparison.Ordinal).Split(',');
        } 
        #endregion

        #region TreeView交互
        /// <summary>
        /// 选择具体表格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The work is queued on the dispatcher, so it runs after this selection event has
            // finished. The captured sender is read at that later point.
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var tv = sender as TreeView;
                var curr = tv.SelectedItem as Outline;

                // A node with no target returns before Clear, so the tabs already shown stay in
                // place.
                if (curr.target == null)
                    return;

                // Each selection replaces all the tabs, leaving only the tabs that belong to the
                // chosen node.
                model.TableItems.Clear();

                var currentslntype = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
                // FHGCZB chooses the tab title by testing substrings of the target path, in this
                // order. For example, ...\history\<folder>\招标书.pdf matches the first test and
                // becomes 招标文件, and ...\清单\控制价\签章工程量清单.pdf matches the second and becomes 控制价.
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.FHGCZB)
                {
                    #region 发布标书中的文件信息FHGCZB

                    if (curr.target.Contains("招标书"))
                    {
                        // 显示在发布标书中显示的文件信息
                        NavBar nav = new NavBar(curr.target);
                        nav.Title = "招标文件";
                        // CurrNavBar is the tender tab, not the bill tab added below. The
                        // IsSelected step at the end therefore marks the tender tab.
                        model.CurrNavBar = nav;
                        model.TableItems.Add(nav);
                        string bidfile = Path.Combine(
                             GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                             "清单", currentslntype, "签章工程量清单.pdf");
                        // The bill tab is added only when the catalogue value for this solution
                        // type equals "True" exactly. Its file is not checked for existence here;
                        // TabControl_SelectionChanged opens only files that exist.
                        if ((new DataModel("签章/签章文件目录/" + currentslntype + "/工程量清单").GetValue("Value")).Equals(bool.TrueString))
                        {
                            NavBar nav2 = new NavBar(bidfile);
                            nav2.Title = "工程量清单";
                            model.TableItems.Add(nav2);

                        }

                    }
                    else if (curr.target.Contains("控制价"))
                    {
                        #region FHGCZB 控制价文件

                        NavBar nav = new NavBar(curr.target);

                        //显示控制价文件
                        nav.Title = "控制价";
                        model.CurrNavBar = nav;
                        model.TableItems.Add(nav);
                        #endregion
                    }

                    else if (curr.target.Contains("答疑文件"))
                    {
                        #region FHGCZB 答疑文件

                        NavBar nav = new NavBar(curr.target);

                        nav.Title = "答疑文件";
                        model.CurrNavBar = nav;
                        model.TableItems.Add(nav);
                        #endregion
                    }
                    else
                    {
                        // Any other target is titled with its file name without extension, so
                        // 标底文件.pdf becomes 标底文件.
                        NavBar nav = new NavBar(curr.target);
                        nav.Title = Path.GetFileNameWithoutExtension(curr.target);
                        model.CurrNavBar = nav;
                        model.TableItems.Add(nav);
                    }

                    #endregion 
                }
                else
                {
                    #region 发布标书中的文件信息DZKJZB
                    // Other solution types always create one tab, titled from the file name. The
                    // signed list name 签章工程量清单 is shortened to 工程量清单.
                    var itemName = Path.GetFileNameWithoutExtension(curr.target);
                    if (itemName.Equals("签章工程量清单"))
                        itemName = "工程量清单";

                    NavBar nav = new NavBar(curr.target);
                    nav.Title = itemName;
                    model.CurrNavBar = nav;
                    model.TableItems.Add(nav);
                    #endregion 
                }



                // IsSelected raises a change notification through SetProperty. It is set only when
                // the target file exists, so a missing file leaves its tab unmarked.
                if (File.Exists(curr.target) && model.CurrNavBar != null)
                {
                    model.CurrNavBar.IsSelected = true;
                }
            }));
            // Marks the routed event as handled so it stops bubbling to parent elements.
            e.Handled = true;
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 文件导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonExprot_Click(object sender, RoutedEventArgs e)
        {
            bool isExport = false;
            try
            {
                Outline outline = treeview1.SelectedItem as Outline;
                // Export needs a selected tree node whose target file exists. Otherwise the
                // handler returns without any message.
                if (outline == null || outline.target == null || !File.Exists(outline.target))
                {
                    return;
                }

                var saveNavWin = new Microsoft.Win32.SaveFileDialog();

                saveNavWin.Filter = "pdf|*.pdf";

                var Result = saveNavWin.ShowDialog();
                if (true == Result)
                {
                    // File.Copy without overwrite throws when the target exists, so the old file
                    // is deleted first, unless it is the source itself.
                    bool samePath = string.Equals(Path.GetFullPath(outline.target), Path.GetFullPath(saveNavWin.FileName), StringComparison.OrdinalIgnoreCase);
                    if (!samePath && File.Exists(saveNavWin.FileName))
                    {
                        File.Delete(saveNavWin.FileName);
                    }
                    // When the source and destination resolve to the same path, nothing is copied,
                    // but isExport is still set and the success message still shows.
                    if (!samePath)
                        File.Copy(outline.target, saveNavWin.FileName);
                    isExport = true;
                }

                if (isExport)
                {
                    System.Windows.Forms.MessageBox.Show("文件导出成功", "温馨提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // A failure in the dialog, the delete or the copy ends up here. isExport stays
                // false, so only this error message appears.
                System.Windows.Forms.MessageBox.Show("文件导出失败，原因：" + ex.Message, "错误信息", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }

        }

        /// <summary>
        /// 文件打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {

            //打印标书
            if (model.CurrNavBar != null && File.Exists(model.CurrNavBar.FilePath))
            {
                // Prints the file of whichever tab was last made CurrNavBar, by a tree or tab
                // selection. Nothing happens when there is none or its file is missing.
                DocumentHelper.PrintFile(model.CurrNavBar.FilePath, DocType.Unknown);
            }

        }
        #endregion

        #region 界面事件
        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects the first top-level item and then its first child. Each selection raises
            // TreeView_SelectedItemChanged. The child is selected last, so its tabs are the ones
            // left showing.
            if (treeview1.Items.Count > 0)
            {
                //默认加载
                var containerLevelA = treeview1.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                if (containerLevelA != null)
                {
                    if (treeview1.Items.Count > 0)
                    {
                        containerLevelA.IsSelected = true;
                        var containerLevelB = containerLevelA.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                        if (containerLevelB != null)
                        {
                            containerLevelB.IsSelected = true;
                        }
                    }

                }

            }
        }
        /// <summary>
        /// 选择具体表格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var tc = sender as TabControl;
                // The selected tab becomes CurrNavBar even when it is null. Print and the tree
                // handler then work on the tab the user picked.
                var nav = tc.SelectedItem as NavBar;
                model.CurrNavBar = nav;
                if (nav != null && File.Exists(nav.FilePath))
                {
                    // The document is opened again every time a tab with an existing file is
                    // selected, and the result replaces that tab's previous Viewer.
                    model.CurrNavBar.Viewer = DocumentHelper.OpenFile(nav.FilePath);
                }
            }
            ));
            e.Handled = true;
        }
        #endregion

        #region 界面交互
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Clicking the image toggles the tree. Collapsed also gives up the tree's layout
            // space, unlike Hidden.
            if (treeview1.Visibility == Visibility.Visible)
            {
                treeview1.Visibility = Visibility.Collapsed;

            }
            else
            {
                treeview1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // The workbench slot is cleared only when it holds a BidDocumentPad. Any other pad
            // stored there is left in place.
            if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad != null
                && GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is BidDocumentPad)
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
            }
            Close();
        }

        /// <summary>
        /// 窗口关闭后清理缓存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // After the window closes, the "BidDocument" cache entry is set to null and then
            // removed.
            if (GEB7ServiceManager.WorkBenchService.Cache.ContainsKey("BidDocument"))
            {
                GEB7ServiceManager.WorkBenchService.Cache["BidDocument"] = null;
                GEB7ServiceManager.WorkBenchService.Cache.Remove("BidDocument");
            }
        }

        #endregion

        /// <summary>
        /// 标签页
        /// </summary>
        public class NavBar : DataModel
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="NavBar"/> class.
            /// </summary>
            /// <param name="path">The path<see cref="string"/>.</param>
            public NavBar(string path)
                : base(null)
            {
                // FilePath is fixed here, and callers set Title afterwards. Inside BidDocumentPad2
                // the name NavBar refers to this nested class, not the namespace-level NavBar,
                // which also has ReadOnly.
                this.FilePath = path;
            }

            /// <summary>
            /// Gets or sets Title.
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// Gets or sets 选中状态
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return this.isselected;
                }
                set
                {
                    // SetProperty raises change notification, so a bound tab reflects an
                    // IsSelected value set from code.
                    this.SetProperty(ref this.isselected, value, "IsSelected");
                }
            }

            private bool isselected;

            /// <summary>
            /// Starts as an empty control, so a tab shows blank content until
            /// TabControl_SelectionChanged assigns an opened document.
            /// </summary>
            private UserControl _viewer = new UserControl();

            /// <summary>
            /// 左侧视图
            /// </summary>
            public UserControl Viewer
            {
                get
                {
                    return this._viewer;
                }
                set
                {
                    this.SetProperty(ref this._viewer, value, "Viewer");
                }
            }

            /// <summary>
            /// Gets or sets FilePath.
            /// </summary>
            public string FilePath { get; set; }
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        private class Model : DataModel
        {
            /// <summary>
            /// Gets or sets ProjectInfo.
            /// </summary>
            public string ProjectInfo
            {
                get
                {
                    return this.projectInfo;
                }
                set
                {
                    this.SetProperty(ref this.projectInfo, value, "ProjectInfo");
                }
            }
            /// <summary>
            /// The constructor replaces this with the 项目信息 value from 基本信息, and InitNodes then
            /// appends node titles to it.
            /// </summary>
            private string projectInfo = "建设项目招标文件" + 20170629.ToString();

            private List<Outline> _nodes = new List<Outline>();
            private ObservableCollection<NavBar> _tabItems = new ObservableCollection<NavBar>();

            /// <summary>
            /// 构造
            /// </summary>
            public Model(string path) : base(path)
            {
                // Any exception is written to the console and the remaining steps are skipped. For
                // example, if reading the project info fails, the tree stays empty and the signed
                // flag is not written.
                try
                {
                    projectInfo = new DataModel("基本信息").GetValueAsString("项目信息");
                    InitNodes();
                    // Each time this model is built, 是否已签章 under 发布标书 is written as "True".
                    new DataModel("发布标书").SetValue("是否已签章", true.ToString(), false);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

            }

            private UserControl _word = null;

            public UserControl Word
            {
                get { return _word; }
                set { SetProperty(ref _word, value, "Word"); }
            }

            private void InitNodes()
            {
                // The old list is emptied and then replaced by a new list, and the Nodes setter
                // raises a change notification for it.
                Nodes.Clear();
                var nodes = new List<Outline>();

                #region 文档列表（招标书、控制价等）
                var names = GetPdfFiles();
                //校验 answerFileDir 正式时才有文件夹
                bool isExist = false;
                // isExist is true only when TempDir/答疑列表 has at least one subfolder. It switches
                // the title of the 示范文本 entry from 招标文件 to 答疑文件.
                string answerFileDir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.TempDir, "答疑列表");
                if (Directory.Exists(answerFileDir) && Directory.GetDirectories(answerFileDir).Length > 0)
                {
                    isExist = true;
                }
                // Numbers the history entries in the order GetPdfFiles returns them: the first
                // gets 1, the next 2, and each number passes through ConvertToChn.
                var answerCount = 1;
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.FHGCZB)
                {
                    // The control price node is added only when both the catalogue flag and the
                    // 是否导入 value of 控制价清单 equal "True". Its target is under 清单/控制价, not the 控制价
                    // folder that GetPdfFiles checks.
                    if ((new DataModel("签章/签章文件目录/招标/控制价清单").GetValue("Value")).Equals(bool.TrueString))
                    {
                        //加载控制价清单
                        if (new DataModel("清单/控制价").Node.SelectSingleNode("控制价清单") != null && new DataModel("清单/控制价").Node.SelectSingleNode("控制价清单").GetValue("是否导入").Equals(bool.TrueString))
                        {
                            Outline node = new Outline();
                            node.title = "控制价";
                            node.dest = "1";
                            string cfile = Path.Combine(
                                          GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                                          "清单", "控制价", "签章工程量清单.pdf");
                            node.target = cfile;
                            // With fewer than two nodes the new node goes first; otherwise it goes
                            // just ahead of the last two. With three nodes, for example, it lands
                            // at index 1.
                            nodes.Insert(nodes.Count < 2 ? 0 : nodes.Count - 2, node);
                        }
                    }
                    foreach (string name in names)
                    {
                        if (!String.IsNullOrEmpty(name) && File.Exists(name))
                        {
                            // Each existing file is closed and then opened again through
                            // DocumentHelper before its node is built.
                            DocumentHelper.CloseFile(name);
                            DocumentHelper.OpenFile(name);
                            Outline node = new Outline();
                            //显示答疑书目录
                            if (name.Contains("history"))
                            {
                                // Paths containing history get 招标文件, the file's creation date and
                                // the answer round.
                                node.title = "招标文件" + Directory.GetCreationTime(name).ToShortDateString() + "(" + answerCount.ToString().ConvertToChn() + "次答疑)";
                                // Trace without a control node: the 示范文本 entry goes to index 0,
                                // and then history entries h1 and h2 each also go to index 0. The
                                // order becomes h2, h1, tender, with appended files after them.
                                nodes.Insert(nodes.Count < 2 ? 0 : nodes.Count - 2, node);
                                node.dest = "1";
                                node.target = name;
                                answerCount++;
                                // Its fields are already set, so the loop moves on. Unlike the
                                // 示范文本 entry, history titles are not added to ProjectInfo.
                                continue;


                            }
                            else if (name.Contains("示范文本"))
                            {
                                if (isExist)
                                {
                                    node.title = "答疑文件" + Directory.GetCreationTime(name).ToShortDateString();
                                }
                                else
                                {
                                    node.title = "招标文件" + Directory.GetCreationTime(name).ToShortDateString();
                                }
                                // Goes through the ProjectInfo setter, so the header is notified
                                // of the longer text.
                                ProjectInfo += node.title;
                                nodes.Insert(nodes.Count < 2 ? 0 : nodes.Count - 2, node);
                                node.dest = "1";
                                node.target = name;
                            }
                            else
                            {
                                // Files that are neither history nor 示范文本, such as the control
                                // price and base lists from GetPdfFiles, are appended at the end.
                                // They are titled with the file name plus its creation date.
                                string cfile = Path.GetFileName(name);
                                node.title = cfile + Directory.GetCreationTime(name).ToShortDateString();
                                nodes.Add(node);
                                node.dest = "1";
                                node.target = name;
                            }
                        }
                    }
                }
                else
                {
                    foreach (string name in names)
                    {
                        if (!String.IsNullOrEmpty(name) && File.Exists(name))
                        {
                            // Other types only open each file, keep the GetPdfFiles order and add
                            // every title to ProjectInfo.
                            DocumentHelper.OpenFile(name);
                            Outline node = new Outline();
                            var itemName = Path.GetFileNameWithoutExtension(name);
                            // "签章" is replaced by a space and the result trimmed, so 签章工程量清单
                            // becomes 工程量清单.
                            node.title = itemName.Replace("签章", " ").Trim() ;
                            ProjectInfo += node.title;
                            nodes.Add(node);
                            node.dest = "1";
                            node.target = name;
                            answerCount++;
                        }
                    }
                }
                #endregion

                // The setter raises a Nodes change notification, so the tree rebinds to the new
                // list.
                Nodes = nodes;
            }

            public List<Outline> Nodes
            {
                get { return _nodes; }
                set { SetProperty(ref _nodes, value, "Nodes"); }
            }
            /// <summary>
            /// Gets or sets CurrNavBar.
            /// </summary>
            public NavBar CurrNavBar { get; set; }


            /// <summary>
            /// Gets or sets TabItems.
            /// </summary>
            public ObservableCollection<NavBar> TableItems
            {
                get
                {
                    return this._tabItems;
                }
                set
                {
                    // Raises TableItems change notification when the constructor of the window
                    // assigns a collection.
                    this.SetProperty(ref this._tabItems, value, "TableItems");

                }
            }


        }
    }
    #endregion
}
