/*
 * Shows one tab per child element of a project data node and loads each tab's document when it is
 * needed. The nested Model reads the node at the given path and builds a NavBar for every child
 * except ErrorCount. A selection change records the chosen NavBar as CurrNavBar and opens its file
 * from the solution's Word directory, falling back to BQEmpty. The refresh button regenerates the
 * current tab's PDF from 工程量清单.xml and reopens it. Work in both handlers is queued through the
 * Dispatcher, so it runs after the current event has finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.ObjectModel;
using DALMELIO.Core.ViewModels;
using System.Xml;
using static DALMELIO.Core.GEB7ServiceManager;
using DALMELIO.BQItem2.Generate;
using DALMELIO.Core.Util;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// BQViewer.xaml 的交互逻辑
    /// </summary>
    public partial class BQViewer2 : UserControl
    {
        Model model;

        public BQViewer2(String path)
        {
            InitializeComponent();
            model = new Model(path);
            this.DataContext = model;
        }

        /// <summary>
        /// CurrNavBar is dereferenced without a check, so a tab must be selected when refresh is
        /// clicked.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Regenerates the current tab's PDF at its FilePath from 清单/{NodeName}/工程量清单.xml
                // under the solution's Word directory.
                ConvertToPDF.Run(Path.Combine(SlnService.CurrentSln.WordDir, $"清单/{model.NodeName}", "工程量清单.xml"), model.CurrNavBar.FilePath, model.CurrNavBar);

                // Copying the current 项目名称 into 项目名称_BAK makes the two values equal, so
                // RefreshVisible becomes false; the explicit notification then hides the refresh
                // prompt.
                string oldtitle = model.CurrNavBar.GetValueAsString("项目名称");
                model.CurrNavBar.SetValue("是否导入",true);
                model.CurrNavBar.SetValue("项目名称_BAK", oldtitle);
                model.CurrNavBar.OnPropertyChanged("RefreshVisible");

                String path = model.CurrNavBar.GetValueAsString("FilePath");
                path = Path.Combine(SlnService.CurrentSln.WordDir, path);
                // If the regenerated file is missing, the tab keeps its previous content.
                if (!File.Exists(path)) return;
                model.CurrNavBar.Content = DocumentHelper.OpenFile(path, true, model.CurrNavBar.ShowBookMark, null);

            }));

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Nothing is opened if the selection is cleared or the selected item is not a
                // NavBar.
                NavBar currentNavBar = (sender as TabControl).SelectedItem as NavBar;
                // CurrNavBar is updated before the null check, so clearing the selection also
                // clears it.
                model.CurrNavBar = currentNavBar;
                if (currentNavBar == null) return;
                String path = currentNavBar.GetValueAsString("FilePath");
                path = Path.Combine(SlnService.CurrentSln.WordDir, path);
                if (model.CurrNavBar != null)
                {
                    if (DocumentHelper.ParseType(path) == DocType.超大报表打印)
                    {
                        currentNavBar.Content = DocumentHelper.OpenFile(path, true, model.CurrNavBar, false);
                    }
                    else
                    {
                        currentNavBar.Content = DocumentHelper.OpenFile(path, true, model.CurrNavBar, false);
                    }
                }

                // When the file is missing, the tab ends up with the BQEmpty placeholder;
                // otherwise the document is opened once more with the last flag true, and that
                // result is what the tab keeps.
                if (!File.Exists(path)||model.CurrNavBar == null) { currentNavBar.Content = new BQEmpty(); return; }
                currentNavBar.Content = DocumentHelper.OpenFile(path, true, model.CurrNavBar, true);
            }));
            // Marking the event handled stops this tab control's SelectionChanged from bubbling to
            // enclosing selectors; the real work runs later on the Dispatcher.
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // On load, content is restored only when a NavBar is already recorded as current; the
            // path comes from CurrNavBar, but the content goes into the tab control's selected
            // item.
            if (model.CurrNavBar != null)
            {
                String path = model.CurrNavBar.GetValueAsString("FilePath");
                path = Path.Combine(SlnService.CurrentSln.WordDir, path);
                NavBar currentNavBar = tablecontrol.SelectedItem as NavBar;
                if (currentNavBar == null) return;
                // 超大报表打印 documents are opened without checking that the file exists; other types
                // are opened only when it does.
                if (DocumentHelper.ParseType(path) == DocType.超大报表打印)
                {
                    currentNavBar.Content = DocumentHelper.OpenFile(path, true, model.CurrNavBar, false);
                    return;
                }
                if (File.Exists(path))
                    currentNavBar.Content = DocumentHelper.OpenFile(path, true, true, model.CurrNavBar);
            }

        }

        public class Model:DataModel
        {
            ObservableCollection<NavBar> _nodes = new ObservableCollection<NavBar>();

            /// <summary>
            /// Errors while loading nodes are written to the console and swallowed, so the view
            /// still builds with whatever tabs were added before the failure.
            /// </summary>
            public Model(string path) : base(path)
            {
                try
                {
                    InitNodes();
                }
                catch (Exception e)
                {

                    Console.WriteLine(e.Message);
                }
            }

            public NavBar CurrNavBar { get; set; }
            public void InitNodes()
            {
                if(_node!=null&&_node.HasChildNodes)
                {
                    foreach (XmlNode item in _node.ChildNodes)
                    {
                        // Skips the ErrorCount child so it never becomes a tab; NavBar resets the
                        // parent's ErrorCount value after each import.
                        if (item.Name.Equals("ErrorCount"))
                        {
                            continue;
                        }
                        // Each tab's XPath is this model's path plus "/" and the child element
                        // name. The tab holds only a weak reference back to this model.
                        NavBar navBar = new NavBar(XPath +"/"+ item.Name, new WeakReference(this));
                        navBar.Title = item.Name;
                        Nodes.Add(navBar);
                    }
                }
            }


            public ObservableCollection<NavBar> Nodes
            {
                get
                {
                    return _nodes;
                }
                set
                {                    
                    SetProperty<ObservableCollection<NavBar>>(ref _nodes,value);
                }
            }
           
        }

        
    }
}
