using DALMELIO.Core.Controls.Common;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// A tab page per child of the node's Extension/Controls: a Table child shows a TableControl,
    /// any other a GroupListControl; the tab header is the child's Header attribute, else its
    /// Template; the child's Visible expression hides the tab.
    /// </summary>
    public class TabControlModel : DataModel
    {
        public TabControlModel(string path) : base(path)
        {
        }

        private ObservableCollection<TabItemModel> _items = new ObservableCollection<TabItemModel>();
        public ObservableCollection<TabItemModel> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetProperty(ref _selectedIndex, value); }
        }

        /// <summary>Builds the tabs; existing tabs are rebuilt only when isReload is set.</summary>
        public void ReadLoadData(bool isReload)
        {
            if (Node == null || (Items.Count > 0 && !isReload))
                return;
            var items = new ObservableCollection<TabItemModel>();
            var controls = Node.GetExtensionNode("Controls");
            if (controls != null)
            {
                foreach (XmlNode control in controls.ChildNodes)
                {
                    if (control.NodeType != XmlNodeType.Element)
                        continue;
                    string name = control.Attributes["Path"] != null ? control.GetValue("Path") : control.GetValue("Template");
                    string path = (XPath + "/" + name).TrimEnd('/');
                    var tab = new TabItemModel(path, control.GetValue("Visible"), new WeakReference(this));
                    tab.Header = string.IsNullOrEmpty(control.GetValue("Header")) ? control.GetValue("Template") : control.GetValue("Header");
                    if (control.GetValue("Type") == ControlType.Table.ToString())
                        tab.Content = new TableControl(path, control);
                    else
                        tab.Content = new GroupListControl(XPath, control);
                    items.Add(tab);
                }
            }
            Items = items;
        }
    }

    /// <summary>A drop-down field: the combo box of ComboxControl.</summary>
    public class DropDownControl : ComboxControl
    {
        public DropDownControl(string path, XmlNode control, bool readOnly) : base(path, control, readOnly)
        {
        }
    }
}
