/*
 * Hosts the answer-file work pad: a tab strip whose tabs are NavBar entries built from the
 * children of one XML node. The inner Model turns each child of its node into a NavBar and exposes
 * them as Nodes for binding. Selecting a tab stores it in CurrNavBar and raises ViewContent, so
 * the bound content area asks that NavBar for its view. ReLoadData lets a parent view trigger the
 * same refresh.
 */
using DALMELIO.Core;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.AnswerFile.WorkPad
{
    /// <summary>
    /// 答疑文件
    /// </summary>
    public partial class AnswerFile : System.Windows.Controls.UserControl
    {
        public AnswerFile(string NodePath)
        {
            InitializeComponent();
            var dataModel = new DataModel("编制答疑/答疑列表");
            // With no Item under 答疑列表, the pad binds to the template entry instead of NodePath.
            if (dataModel.Node.SelectNodes("Item").Count==0)
            {
                model = new Model("编制答疑/Template/Item");
            }
            else
            {
                model = new Model(NodePath);
            }
            DataContext = model;
        }
        /// <summary>
        /// 重载数据 --供父级工程视图绑定事件
        /// </summary>
        public void ReLoadData()
        {
            // Does nothing until a tab has been selected, because CurrNavBar starts as null.
            if (model.CurrNavBar != null)
                model.CurrNavBar.OnPropertyChanged("ViewContent");
        }
        /// <summary>
        /// 响应左侧工程视图切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var NodePath = (sender as TabControl).SelectedItem as NavBar;
            model.CurrNavBar = NodePath;
            model.CurrNavBar.OnPropertyChanged("ViewContent");
        }
      
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Init
        private Model model;
        public class Model : DataModel
        {

            /// <summary>
            /// This overload stores FilePath, which InitNodes passes to every NavBar; NodePath is
            /// left unset here.
            /// </summary>
            public Model(string path, string filePath) : base(path)
            {
                FilePath = filePath;
                // Errors while building tabs are logged with a "LookDocument:" prefix and
                // swallowed. Nodes then holds whatever was added before the failure.
                try
                {
                    InitNodes();
                }
                catch (System.Exception ex)
                {
                    GEB7Logger.Error("LookDocument:" + ex.Message);
                }
            }
            public Model(string path) : base(path)
            {
                NodePath = path;
                try
                {
                    InitNodes();
                }
                catch (System.Exception ex)
                {
                    GEB7Logger.Error("LookDocument:" + ex.Message);
                }
            }

            /// <summary>
            /// 文件路径
            /// </summary>
            public string FilePath { get; set; }
            /// <summary>
            /// 节点路径
            /// </summary>
            public string NodePath { get; set; }
            /// <summary>
            /// Initialised at declaration, so the collection exists before the constructors call
            /// InitNodes.
            /// </summary>
            private ObservableCollection<NavBar> _nodes = new ObservableCollection<NavBar>();

            public NavBar CurrNavBar { get; set; }

            /// <summary>
            /// 界面加载时生成导航栏列表Nodes集合
            /// </summary>
            public void InitNodes()
            {
                if (_node != null && _node.HasChildNodes)
                {
                    int i = 0;
                    foreach (XmlNode xmlNode in _node.ChildNodes)
                    {
                        // ErrorCount children are skipped and do not use up an index: children A,
                        // ErrorCount, B give A index 0 and B index 1.
                        if (xmlNode.Name.Equals("ErrorCount")) continue;

                        var nav = new NavBar(XPath + "/" + xmlNode.Name,FilePath);
                        nav.Title = xmlNode.Name;
                        nav.NodeIndex = i;
                        // Tab paths append the child name to NodePath, e.g. NodePath "X" and child
                        // "Y" give "X/Y".
                        nav.NodePath = NodePath + "/" + nav.Title;
                        Nodes.Add(nav);
                        i++;
                    }
                }
            }


            /// <summary>
            /// 动态生成侧边栏
            /// </summary>
            public ObservableCollection<NavBar> Nodes
            {
                get { return _nodes; }
                set { SetProperty(ref _nodes, value, "Nodes"); }
            }
        }

        #endregion 
    }
}
