/*
 * Shows one document, and any answer files that go with it, as read-only tabs. It is built from a
 * data path whose filePath value names a PDF relative to WordDir. Each read of TableItems rebuilds
 * the tab list from that path through getOutlines. When a tab is selected, its file is opened into
 * the tab's Viewer, read-only as the tab says. If the TabControl loses its selection, the previous
 * CurrNavBar is selected again.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.Documents;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BidDocument.WorkPad
{
    /// <summary>
    /// 招标书文件视图
    /// </summary>
    public partial class LookDocument : UserControl
    {
        private Model model;

        public LookDocument(string path)
        {
            InitializeComponent();
            // The model reads the file path from the given data node, so the tabs depend on that
            // node holding a filePath value.
            model = new Model(path);
            this.DataContext = model;
        }


        #region TabControl交互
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
                var nav = tc.SelectedItem as NavBar;
                // When the selection becomes null, for example while TableItems is being rebuilt,
                // the previous CurrNavBar is selected again.
                if (tc.SelectedItem == null )
                {
                    if (model.CurrNavBar != null)
                    {
                        nav = model.CurrNavBar;
                        tc.SelectedItem = nav;
                    }
                }
                model.CurrNavBar = nav;

                if (nav != null && File.Exists(nav.FilePath))
                {
                    // Opens the file with the tab's ReadOnly flag and DocType.WORD, replacing the
                    // tab's Viewer each time it is selected.
                    model.CurrNavBar.Viewer = DocumentHelper.OpenFile(nav.FilePath,nav.ReadOnly,DocType.WORD);
                }
            }));
            e.Handled = true;
        }
        #endregion
        private class Model : DataModel
        {
            /// <summary>
            /// Gets or sets FilePath.
            /// </summary>
            public string FilePath { get; set; }

            public Model(string path) : base(path)
            {
                try
                {
                    DataModel data = new DataModel(path);
                    // FilePath stays relative. TableItems combines it with WordDir on every read,
                    // and a read failure is only logged.
                    this.FilePath = data.GetValue("filePath").ToSafeString();
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("LookDocument:" + ex.Message + "     " + ex.InnerException);
                }
            }

            /// <summary>
            /// Starts as a tab with an empty path. The fallback in TabControl_SelectionChanged may
            /// select it, but File.Exists("") is false, so nothing is opened.
            /// </summary>
            private NavBar _currNavBar = new NavBar("");
            /// <summary>
            /// Gets or sets CurrNavBar.
            /// </summary>
            public NavBar CurrNavBar
            {
                get
                {
                    return this._currNavBar;
                }
                set
                {
                    this.SetProperty(ref this._currNavBar, value, "CurrNavBar");
                }
            }

            private ObservableCollection<NavBar> _tabItems = new ObservableCollection<NavBar>();
            /// <summary>
            /// Gets or sets TabItems.
            /// </summary>
            public ObservableCollection<NavBar> TableItems
            {
                get
                {
                    // Every read rebuilds the collection, so anything stored through the setter is
                    // cleared and refilled on the next read.
                    var file = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, this.FilePath);

                    var table = this.getOutlines(file);
                    return table;
                }
                set
                {
                    this.SetProperty(ref this._tabItems, value, "TableItems");

                }
            }
            #region 获取大纲
            /// <summary>
            /// 获取标签页
            /// </summary>
            /// <returns></returns>
            private ObservableCollection<NavBar> getOutlines(string file)
            {
                // The same collection instance is reused: it is emptied first so that repeated
                // reads do not duplicate tabs.
                _tabItems.Clear();

                if(file.Contains("招标文件"))
                {
                    // The answer file sits beside the tender file, so …/招标文件.pdf is paired with
                    // …/答疑文件.pdf.
                    var answerfile = file.Replace("招标文件.pdf", "答疑文件.pdf");
                    if (File.Exists(answerfile))
                    {
                        //显示答疑书内容
                        var answerFiles = Directory.EnumerateFiles(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "招标书", "答疑文件"));
                        foreach (var file2 in answerFiles)
                        {
                            if (Path.GetExtension(file2).ToLower() == ".pdf")
                            {
                                var title = Path.GetFileNameWithoutExtension(file2);
                                if (File.Exists(file2))
                                {
                                    NavBar nav = new NavBar(file2)
                                    {
                                        Title = title,
                                        ReadOnly = true
                                    };
                                    _tabItems.Add(nav);
                                }
                            }
                        }

                        DocumentHelper.OpenFile(answerfile, true, null, false, "null");
                    }
                    // The main document tab is added last, after any answer tabs.
                    NavBar nav2 = new NavBar(file)
                    {
                        Title = Path.GetFileNameWithoutExtension(file),
                        ReadOnly = true
                    };
                    _tabItems.Add(nav2);

                }
                else
                {
                    NavBar nav2 = new NavBar(file)
                    {
                        Title = Path.GetFileNameWithoutExtension(file),
                        ReadOnly = true
                    };
                    _tabItems.Add(nav2);
                }
 

                return _tabItems;
            }

            #endregion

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
        }
    }
}
