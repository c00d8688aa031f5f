/*
 * A tabbed viewer for the child sections of one XML node. The nested Model builds one NavBar tab
 * per child. The selected tab's document is opened when the selection changes or the control
 * loads. For bidding solutions the document's data source is the default template model, replaced
 * by the node's DataSrcPath when set; other solution types use a fixed template model. Refresh
 * regenerates the current tab's PDF from the node's quantities XML, records an import flag and a
 * project-name backup, then reopens the file. Model.CurrNavBar is the state these handlers share,
 * and it is set in the selection handler.
 */
using DALMELIO.BQItem.Generate;
using DALMELIO.Core;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Modularity;
using DALMELIO.Core.UI;
using DALMELIO.Core.Unity;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;

namespace DALMELIO.BQItem.WorkPad
{
    /// <summary>
    /// BQViewer2.xaml 的交互逻辑
    /// </summary>
    public partial class BQViewer2 : UserControl
    {
        Model model;
        public BQViewer2(string path)
        {
            InitializeComponent();
            // The path is passed to the DataModel base, and InitNodes then walks the resulting
            // model's node.
            model = new Model(path);
            this.DataContext = model;
        }
        public class Model : DataModel
        {
            public Model(string path) : base(path)
            {
                // A failure is logged and swallowed. Nodes may then be empty or only partly
                // filled, but the control is still built.
                try
                {
                    InitNodes();
                }catch (Exception ex)
                {
                    GEB7Logger.Error("BQItem2:" + ex.Message);
                }
            }



            ObservableCollection<NavBar> _nodes=new ObservableCollection<NavBar>();
            /// <summary>
            /// 节点属性
            /// </summary>
            public ObservableCollection<NavBar> Nodes
            {
                get { return _nodes; }
                set
                {
                    SetProperty(ref _nodes, value, () =>  Nodes );
                }
            }

            /// <summary>
            /// This is the tab that Refresh_Click and UserControl_Loaded work on. It stays null
            /// until a NavBar tab is selected.
            /// </summary>
            public NavBar CurrNavBar { get; set; }

            

            public void InitNodes()
            {
                // A missing node, or one with no children, leaves the tab list empty.
                if (_node == null || !_node.HasChildNodes)
                {
                    return;
                }

                foreach (XmlNode item in _node.ChildNodes)
                {
                    // Children named ErrorCount get no tab.
                    if(item.Name.Equals("ErrorCount"))
                    {
                        continue;
                    }
                    // Each tab's XPath is the parent's XPath plus the child name; for example, a
                    // model at 清单/控制价 with child A gives 清单/控制价/A. The parent is held through a
                    // WeakReference.
                    NavBar bar = new NavBar(this.XPath + "/" + item.Name, new WeakReference(this));
                    bar.Title = item.Name;
                    this.Nodes.Add(bar);
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The work is queued on the dispatcher, so it runs after the click handler has
            // returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The source XML sits in a folder named after the model's node under 清单. It is
                // rendered into the current tab's FilePath, and the tab supplies the project name.
                string path1 = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, @"清单/" + this.model.NodeName, "工程量清单.xml");
                ConvertToPDF.Run(path1, this.model.CurrNavBar.FilePath, this.model.CurrNavBar);
                // The current project name is read before the flags are written, so 项目名称_BAK holds
                // the name used for this refresh. RefreshVisible is raised so bindings re-read it.
                var oldValue = model.CurrNavBar.GetValueAsString("项目名称");
                model.CurrNavBar.SetValue("是否导入", true);
                model.CurrNavBar.SetValue("项目名称_BAK", oldValue);

                this.model.CurrNavBar.OnPropertyChanged("RefreshVisible");
                string path = this.model.CurrNavBar.GetValueAsString("FilePath");
                path = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path);
                // The file is reopened only if it exists at the combined path.
                if (File.Exists(path))
                {
                    this.model.CurrNavBar.Content = DocumentHelper.OpenFile(path, true, true);
                }
            }));
        }
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Queued so the selection has settled before SelectedItem is read; nothing is opened
            // when no NavBar is selected.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TabControl tab = sender as TabControl;
                NavBar _nb = tab.SelectedItem as NavBar;
                model.CurrNavBar = _nb;
                if (_nb == null) return;
                string path = _nb.GetValueAsString("FilePath");
                path = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path);

                DataModel _sData = null;

                // This default data source is used for bidding solutions unless the node sets
                // DataSrcPath; other solution types use 示范文本/招标.
                string DataPath = @"示范文本/投标/商务标";
                if (!string.IsNullOrEmpty(_nb.Node.GetValue("DataSrcPath")))
                {
                    DataPath = _nb.Node.GetValue("DataSrcPath");
                }

                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.Bidding)
                {
                    _sData = new DataModel(DataPath);
                }
                else
                {
                    _sData = new DataModel(@"示范文本/招标");

                }

                if (this.model.CurrNavBar != null)
                {
                    // BQ documents are opened whether or not the file exists, while other types
                    // are opened only when it exists.
                    if (DocumentHelper.ParseType(path) == DocType.BQ)
                    {
                        _nb.Content = DocumentHelper.OpenFile(path, true,_sData,false,"null");
                    }

                    else if (File.Exists(path))
                    {
                        _nb.Content = DocumentHelper.OpenFile(path, true, true,_sData);
                    }
                }


                // The open is retried with the last flag set to true in two cases: the file exists
                // and nothing was opened, or the content is a BQEmpty.
                if (File.Exists(path) && _nb.Content == null || _nb.Content is BQEmpty)
                {
                    _nb.Content = DocumentHelper.OpenFile(path, true,_sData, true, "null");
                }
            }));
            // Marking the event handled stops SelectionChanged from bubbling to outer selectors.
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On load, only a tab already recorded as current is reopened, using the same
            // data-source rules as the selection handler.
            if (this.model.CurrNavBar != null)
            {
                string path = this.model.CurrNavBar.GetValueAsString("FilePath");
                path = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path);

                DataModel _sData = null;

                string DataPath = @"示范文本/投标/商务标";
                if (!string.IsNullOrEmpty(this.model.CurrNavBar.Node.GetValue("DataSrcPath")))
                {
                    DataPath = this.model.CurrNavBar.Node.GetValue("DataSrcPath");
                }

                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.Bidding)
                {
                    _sData = new DataModel(DataPath);
                }
                else
                {
                    _sData = new DataModel(@"示范文本/招标");

                }


                // The content goes to the TabControl's selected item, while the path comes from
                // CurrNavBar.
                NavBar _nb = this.tablecontrol.SelectedItem as NavBar;

                if (_nb != null)
                {
                    if (DocumentHelper.ParseType(path) == DocType.BQ)
                    {
                         _nb.Content = DocumentHelper.OpenFile(path, true, _sData, false, "null");
                    }

                    else if (File.Exists(path))
                    {
                        _nb.Content = DocumentHelper.OpenFile(path, true, true, _sData);
                    }
                }
            }
        }
    }
}
