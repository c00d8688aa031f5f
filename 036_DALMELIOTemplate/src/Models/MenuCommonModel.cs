using System.Collections.ObjectModel;
using System.Xml;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Template.Models
{
    /// <summary>
    /// 章节编辑页的数据：dataPath 指向数据文件中的章节根（其下"Node"元素为各章节），
    /// filePath 为章节文件所在目录；ReadViewer 为右侧显示的文档。
    /// </summary>
    public class MenuCommonModel : DataModel
    {
        private ObservableCollection<NavTreeNode> _nodes = new ObservableCollection<NavTreeNode>();
        private object _readViewer;

        public MenuCommonModel(string filePath, string dataPath) : base(dataPath)
        {
            FilePath = filePath;
            InitNodes();
        }

        public string FilePath { get; private set; }

        public ObservableCollection<NavTreeNode> Nodes
        {
            get { return _nodes; }
            set { _nodes = value; OnPropertyChanged("Nodes"); }
        }

        public object ReadViewer
        {
            get { return _readViewer; }
            set { _readViewer = value; OnPropertyChanged("ReadViewer"); }
        }

        public int ErrorCount
        {
            get { return Node == null ? 0 : GetValueAsInt("ErrorCount"); }
        }

        /// <summary>从数据文件重建章节树</summary>
        public void InitNodes()
        {
            Nodes = Node == null ? new ObservableCollection<NavTreeNode>() : new NavTreeNode(Node, null).Items;
        }
    }
}
