using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Template.Models
{
    /// <summary>
    /// 章节树节点：包装数据文件中的一个"Node"元素，子章节为其下的"Node"元素。
    /// 插入、删除、移动同时改动XML与Items，使树与数据一致。
    /// </summary>
    public class NavTreeNode : DataModel
    {
        private ObservableCollection<NavTreeNode> _items;
        private bool _isSelected;

        public NavTreeNode(XmlNode node, NavTreeNode parent) : base(node)
        {
            ParentNode = parent;
            _items = new ObservableCollection<NavTreeNode>(node.ChildNodes.OfType<XmlElement>()
                .Where(e => e.Name == "Node").Select(e => new NavTreeNode(e, this)));
        }

        public NavTreeNode ParentNode { get; private set; }

        public ObservableCollection<NavTreeNode> Items
        {
            get { return _items; }
        }

        public string Name
        {
            get { return GetValueAsString("Name"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>同级的上一个节点，没有时为null</summary>
        public NavTreeNode PreviewNode
        {
            get
            {
                if (ParentNode == null) return null;
                int i = ParentNode.Items.IndexOf(this);
                return i > 0 ? ParentNode.Items[i - 1] : null;
            }
        }

        /// <summary>同级的下一个节点，没有时为null</summary>
        public NavTreeNode NextNode
        {
            get
            {
                if (ParentNode == null) return null;
                int i = ParentNode.Items.IndexOf(this);
                return i >= 0 && i < ParentNode.Items.Count - 1 ? ParentNode.Items[i + 1] : null;
            }
        }

        /// <summary>追加子节点</summary>
        public void Add(XmlNode child)
        {
            Node.AppendChild(child);
            Items.Add(new NavTreeNode(child, this));
        }

        /// <summary>在refNode之后插入子节点</summary>
        public void AddAfterNode(XmlNode child, NavTreeNode refNode)
        {
            Node.InsertAfter(child, refNode.Node);
            Items.Insert(Items.IndexOf(refNode) + 1, new NavTreeNode(child, this));
        }

        /// <summary>在refNode之前插入子节点</summary>
        public void AddBeforeNode(XmlNode child, NavTreeNode refNode)
        {
            Node.InsertBefore(child, refNode.Node);
            Items.Insert(Items.IndexOf(refNode), new NavTreeNode(child, this));
        }

        /// <summary>删除子节点（XML与树）</summary>
        public void DeleteSonNode(XmlNode child)
        {
            DeleteSonNodeWithNoUpdate(child);
            var item = Items.FirstOrDefault(p => p.Node == child);
            if (item != null) Items.Remove(item);
        }

        /// <summary>只从XML中删除子节点，树不变</summary>
        public void DeleteSonNodeWithNoUpdate(XmlNode child)
        {
            if (child.ParentNode == Node) Node.RemoveChild(child);
        }
    }
}
