using System;
using DALMELIO.Core.ViewModels;
using System.Collections.ObjectModel;
using System.Xml;

namespace DALMELIO.Core
{
    /// <summary>
    /// One node of the navigation tree, read from an add-in's NavStyle JSON and bound to the
    /// Data.xml node its xpath names (the solution root when it names none). A node whose data
    /// node repeats (IsArray) stands for each element of its Next chain.
    /// </summary>
    public class NavNode : DataModel
    {
        public NavNode() : base((string)null)
        {
        }

        public NavNode(XmlNode node) : base(node)
        {
        }

        public string Header { get; set; }

        private string _xpath;
        /// <summary>The path from the JSON; setting it binds the node when the path exists.</summary>
        public string xpath
        {
            get { return _xpath; }
            set
            {
                _xpath = value;
                if (!string.IsNullOrEmpty(value) && GNode() != null && GNode().SelectSingleNode(value) != null)
                {
                    XPath = value;
                }
            }
        }

        public string Uri { get; set; }

        public SlnEnum Type { get; set; }

        public new bool IsRoot { get; set; }

        private ObservableCollection<NavNode> _items = new ObservableCollection<NavNode>();
        public ObservableCollection<NavNode> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); OnPropertyChanged("HasItems"); }
        }

        public bool HasItems
        {
            get { return Items != null && Items.Count > 0; }
        }

        public int OrderIndex { get; set; }

        /// <summary>The page opens its data read-only (EvaluationSetting).</summary>
        public bool ReadOnly { get; set; }

        public bool IsCacheNav { get; set; } = true;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>The bound data node's Visible (e.g. 清单抽取, BIM文件@Visible); shown when it has none.</summary>
        public bool Visible
        {
            get { return GetValueAsString("Visible", "Visible").ToSafeBoolean(true); }
        }

        /// <summary>The ErrorCount child value of the bound data node.</summary>
        public int ErrorCount
        {
            get { return Node == null ? 0 : GetValueAsInt("ErrorCount"); }
        }

        /// <summary>A copy of this node's settings bound to the same data node.</summary>
        public NavNode Copy()
        {
            return CopyTo(Node == null ? new NavNode() : new NavNode(Node));
        }

        NavNode CopyTo(NavNode n)
        {
            n.Header = Header;
            n._xpath = _xpath;
            n.Uri = Uri;
            n.Type = Type;
            n.IsRoot = IsRoot;
            n.Items = Items;
            n.OrderIndex = OrderIndex;
            n.ReadOnly = ReadOnly;
            n.IsCacheNav = IsCacheNav;
            n.IsSelected = IsSelected;
            return n;
        }

        /// <summary>Next/Prev of an array node keep this node's settings.</summary>
        public override BaseDataModel GetNewModel(XmlNode node)
        {
            return CopyTo(new NavNode(node));
        }
    }

    /// <summary>
    /// One toolbar button, read from an add-in's ToolStyle JSON; Command comes from the add-in's
    /// handler class (GetCommand(Name)).
    /// </summary>
    public class ToolNode : ViewModel
    {
        public string Name { get; set; }

        public SlnEnum Type { get; set; }

        public System.Windows.Input.ICommand Command { get; set; }

        public string AddinName { get; set; }

        public int OrderIndex { get; set; }
    }
}
