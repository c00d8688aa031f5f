/*
 * Defines the workbench page models. WorkBenchBaseModel adds a FixAirspace flag, which
 * BaseMainPadModel toggles around popups, and an abstract UpdateExpr. SignaturePageModel opens and
 * closes one document in a ProcessDocumentBrowser and logs each action. NavTreeMainPageModel keeps
 * every menu node in one flat NavTree collection; a background thread polls it every 200 ms and,
 * when paths, headers or the collection itself change, rebuilds parent and child links from the
 * '/'-separated paths on the UI thread. MenuCommand expands a node, runs its Command or opens its
 * page, then refreshes expressions and the workbench.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.GuxAdapter;

namespace DALMELIO.Framework
{
    //签章页面数据模型
    public class SignaturePageModel : WorkBenchBaseModel
    {
        /// <summary>
        /// Passed to OpenDocument together with Bookmark; both are fixed at construction.
        /// </summary>
        private bool Sign = false;
        private bool Bookmark = true;
        private string _File;
        private ProcessDocumentBrowser _Browser;

        public string File
        {
            get => _File;
            private set
            {
                if (string.Equals(_File, value, StringComparison.Ordinal)) return;
                _File = value;
                RaisePropertyChanged();
            }
        }

        public ProcessDocumentBrowser Browser
        {
            get => _Browser;
            set
            {
                if (Equals(_Browser, value)) return;
                _Browser = value;
                RaisePropertyChanged();
            }
        }
        private DateTime LastWriteTime = DateTime.Now;

        public SignaturePageModel(string file, bool sign, bool bookmark = true)
        {
            if (string.IsNullOrEmpty(file)) throw new Exception("文件不能为空");

            this.File = file;
            this.Sign = sign;
            this.Bookmark = bookmark;
            this.Browser = new ProcessDocumentBrowser();
        }

        /// <summary>
        /// The empty check mirrors the constructor's. The open is logged with only the file name,
        /// before the browser opens the document.
        /// </summary>
        public void OpenFile()
        {
            if (!string.IsNullOrEmpty(File))
            {
                ServiceManager.GuxLogFrameworkAction(FnSort.签章_文件_打开, new Dictionary<string, string>() { { "文件名称", Path.GetFileName(File) } });
                Browser.OpenDocument(File, Sign, Bookmark);
            }
        }
        
        /// <summary>
        /// Runs in the reverse order of OpenFile: the browser closes the document first, then the
        /// close is logged.
        /// </summary>
        public void CloseFile()
        {
            if (!string.IsNullOrEmpty(File))
            {
                Browser.CloseDocument();
                ServiceManager.GuxLogFrameworkAction(FnSort.签章_文件_关闭, new Dictionary<string, string>() { { "文件名称", Path.GetFileName(File) } });
            }
        }

        /// <summary>
        /// Returns the stored ErrorCount without recomputing it.
        /// </summary>
        public override int SumErrorCount()
        {
            return this.ErrorCount;
        }
        public override void UpdateExpr()
        {
        }

    }

    public abstract class WorkBenchBaseModel : WpfPageModel
    {
        /// <summary>
        /// The setter ignores an unchanged value, which is why BaseMainPadModel sets the opposite
        /// value first to force a notification.
        /// </summary>
        private bool _FixAirspace = false;

        public bool FixAirspace
        {
            get => _FixAirspace;
            set
            {
                if (_FixAirspace == value) return;
                _FixAirspace = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// NavTreeMainPageModel calls this after each menu click and after each tree rebuild.
        /// </summary>
        public abstract void UpdateExpr();
    }
    //主界面左侧导航树数据模型
    public class NavTreeMainPageModel : WorkBenchBaseModel
    {
        public ObservableCollection<NavMenu> NavTree
        {
            get => _NavTree;
            set
            {
                if (Equals(_NavTree, value)) return;
                _NavTree = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Read from ServiceManager on each get, with no change notification raised. Version works
        /// the same way.
        /// </summary>
        public string SlnName
        {
            get => string.Format("{0}", ServiceManager.ESlnSort);
        }
        public string Version
        {
            get => ServiceManager.RModule.Region.当前版本;
        }
        public NavMenu SelectMenu
        {
            get => _SelectMenu;
            set
            {
                if (Equals(_SelectMenu, value)) return;
                _SelectMenu = value;
                RaisePropertyChanged();
            }
        }

        public UserControl WorkPad
        {
            get => _WorkPad;
            set
            {
                if (Equals(_WorkPad, value)) return;
                _WorkPad = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand MenuCommand
        {
            get => _MenuCommand;
            set
            {
                if (Equals(_MenuCommand, value)) return;
                _MenuCommand = value;
                RaisePropertyChanged();
            }
        }

        public bool InitialExpanded
        {
            get => _InitialExpanded;
            set
            {
                if (_InitialExpanded == value) return;
                _InitialExpanded = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<NavMenu> _NavTree;
        private NavMenu _SelectMenu;
        private UserControl _WorkPad;
        private RelayCommand _MenuCommand;
        /// <summary>
        /// Timestamp of the last NavTree assignment. It is part of the polling snapshot, so
        /// assigning a new collection with identical paths and headers still triggers a rebuild.
        /// </summary>
        private string NavTreeDT = "";
        private bool _InitialExpanded = true;

        public NavTreeMainPageModel(ObservableCollection<NavMenu> tree)
        {
            this.InitNavTreeMainPageModel(tree);
        }
        /// <summary>
        /// InitialExpanded is set before the polling thread starts, because the thread reads it on
        /// its first rebuild.
        /// </summary>
        public NavTreeMainPageModel(ObservableCollection<NavMenu> tree, bool expanded)
        {
            this.InitialExpanded = expanded;
            this.InitNavTreeMainPageModel(tree);
        }

        private void InitNavTreeMainPageModel(ObservableCollection<NavMenu> tree)
        {
            this.NavTree = tree;

            // A node with children only toggles its expansion. A leaf runs its own Command
            // delegate if it has one, and otherwise opens its PageModel. In every case expressions
            // and the workbench are refreshed afterwards, and exceptions are reported through
            // LogAndShow.
            this.MenuCommand = new RelayCommand(new RelayCommand.Action((sender) =>
            {
                try
                {
                    var sMenu = sender as NavMenu;
                    if (sMenu.HasItems)
                    {
                        sMenu.Expanded = !sMenu.Expanded;
                    }
                    else if (sMenu.Command != null)
                    {
                        sMenu.Command(sMenu);
                    }
                    else
                    {
                        this.OpenNavPage(sMenu);
                    }
                    this.UpdateExpr();
                    ServiceManager.UpdateWorkBench();
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }));

            // Each instance starts its own polling thread. Because it is a background thread, it
            // does not keep the process alive.
            var thread = new System.Threading.Thread(DoNotify);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Only assignments of the NavTree property restamp NavTreeDT, to the millisecond.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == nameof(NavTree))
            {
                NavTreeDT = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            }
        }

        private void DoNotify()
        {
            try
            {
                // last holds the snapshot from the previous rebuild. It starts empty so that the
                // first rebuild can apply InitialExpanded.
                string last = "";
                while (true)
                {
                    try
                    {
                        try
                        {
                            // The snapshot is the stamp followed by each node's Path.Header joined
                            // with underscores. For example, nodes A (header a) and A/B (header b)
                            // give stamp：A.a_A/B.b, so any change in order, path, header or count
                            // makes it differ.
                            var temp = $"{NavTreeDT}：{string.Join("_", this.NavTree.Select(p => $"{p.Path}.{p.Header}"))}";
                            if (last != temp)
                            {
                                // The rebuild runs on the UI thread through Dispatcher.Invoke
                                // because it changes the bound collection, and the polling thread
                                // waits for it to finish.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        // Links from the previous rebuild are dropped first so
                                        // that nodes do not collect duplicate children.
                                        foreach (var nav in this.NavTree)
                                        {
                                            nav.Parent = null;
                                            nav.Items.Clear();
                                        }
                                        // The nodes are copied out and the collection emptied,
                                        // then re-added so that each ancestor comes before its
                                        // descendants.
                                        var dic = NavTree.ToArray();
                                        NavTree.Clear();
                                        foreach (var nav in dic)
                                        {
                                            // Each '/' marks an ancestor prefix, so A/B/C yields A
                                            // and A/B. A missing ancestor is taken from the old
                                            // nodes when one has that path; otherwise a new
                                            // NavMenu is created with that path.
                                            foreach (var idx in nav.Path.IndexsOf('/'))
                                            {
                                                var parent_path = nav.Path.Remove(idx);
                                                if (!NavTree.Contains(p => p.Path == parent_path))
                                                {
                                                    var parent = dic.FirstOrDefault(p => p.Path == parent_path);

                                                    NavTree.Add(parent != null ? parent : new NavMenu(parent_path, null));
                                                }
                                            }
                                            // A node may already be present because an earlier
                                            // node pulled it in as an ancestor.
                                            if (!NavTree.Contains(nav)) NavTree.Add(nav);
                                        }
                                        // Each node whose path contains '/' is linked to the node
                                        // at the path before its last '/', so A/B/C goes under
                                        // A/B. Nodes without '/' stay roots with a null Parent.
                                        foreach (var nav in NavTree)
                                        {
                                            var idx = nav.Path.LastIndexOf('/');
                                            if (idx >= 0)
                                            {
                                                var parent = NavTree.FirstOrDefault(p => p.Path == nav.Path.Remove(idx));
                                                if (parent != null)
                                                {
                                                    nav.Parent = parent;
                                                    parent.Items.Add(nav);
                                                }
                                            }
                                        }

                                        // Expansion is set only on the first rebuild, while last
                                        // is empty, so later rebuilds keep each node's current
                                        // Expanded value.
                                        foreach (var nav in NavTree)
                                        {
                                            nav.ArrowVisible = nav.HasItems ? Visibility.Visible : Visibility.Collapsed;
                                            if (string.IsNullOrEmpty(last)) nav.Expanded = this.InitialExpanded && nav.HasItems;
                                        }
                                        // last gets the snapshot taken before this rebuild. If
                                        // ancestors were added, the next poll sees a different
                                        // list and rebuilds once more.
                                        last = temp;
                                        this.UpdateExpr();
                                        this.SumErrorCount();
                                    }
                                    catch (Exception ex)
                                    {
                                        ServiceManager.LogError(ex);
                                    }
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.LoggerFacade.Error(ex);
                        }
                    }
                    finally
                    {
                        // The sleep is in finally, so every pass, whether it failed or not, waits
                        // 200 ms before polling again.
                        System.Threading.Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reaching this point ends polling for this instance, and the error is only
                // logged.
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        /// <summary>
        /// Selection is exclusive across the flat tree. The outgoing page's model is marked unbound
        /// and its DataContext cleared before the swap, and the new page's Tag carries the header.
        /// After each page switch the solution data is saved through GTasker.
        /// </summary>
        public void OpenNavPage(NavMenu nav)
        {
            foreach (var item in this.NavTree)
            {
                item.IsSelected = false;
            }
            this.SelectMenu = nav;
            this.SelectMenu.IsSelected = true;

            if (this.WorkPad != null)
                (this.WorkPad.DataContext as WpfPageModel).IsBinded = false;

            var page = ViewLocator.AutoWireViewModel(nav.PageModel) as UserControl;
            page.Tag = nav.Header;
            if (this.WorkPad != null) this.WorkPad.DataContext = null;
            this.WorkPad = page;
            GTasker.Run(new Action(() => ServiceManager.SlnService.CurrentSln.SaveData()), true);
        }

        /// <summary>
        /// Only root nodes (Parent null) are added, so nested nodes are not counted directly. The
        /// total is stored in ErrorCount as well as returned.
        /// </summary>
        public override int SumErrorCount()
        {
            var err = 0;
            for (int i = 0; i < this.NavTree.Count; i++)
            {
                if (this.NavTree[i].Parent == null)
                    err += this.NavTree[i].SumErrorCount();
            }
            this.ErrorCount = err;
            return this.ErrorCount;
        }
        /// <summary>
        /// The flat list also holds nested nodes, so each node is refreshed once. A null tree is
        /// skipped.
        /// </summary>
        public override void UpdateExpr()
        {
            if (this.NavTree == null) return;
            foreach (var nav in this.NavTree)
            {
                nav.UpdateExpr();
            }
        }
    }

}
