/*
 * Hosts an editable table bound to one XML node. The control creates a Model for a path. The Model
 * builds column definitions from the node's Extension/Controls/Header children and a flat
 * RowDataModel list from its Item children plus one level of child Items, and the XTable named
 * table renders them. The row commands (add, add child, move, reset, delete) change the XML first,
 * record the change into the answer list, and renumber 序号. They then empty the row list, re-run
 * validation through tableControl_Loaded, which reloads rows from XML, and rebuild the grid with
 * Create. The grid's SelectedIndex counts the header as 0, so data row n is SelectedIndex n and
 * Rows[n-1].
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.ViewModels;
using Wmhelp.XPath2;
using DALMELIO.Core.Util;
using System.Windows.Input;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// TableControl.xaml 的交互逻辑
    /// </summary>
	public partial class TableControl : UserControl
	{
        /// <summary>
        /// The Model built in the constructor, which also serves as the control's DataContext.
        /// </summary>
        public Model model;
        public WeakReference _parent;
        /// <summary>
        /// ControlNode's Visible attribute becomes the Model's visibility expression; without a
        /// ControlNode, the table is always visible. InitializeComponent has to run first, because
        /// the Model constructor calls InitColumns, which looks up templates and the named table on
        /// this control.
        /// </summary>
        public TableControl(string path,XmlNode ControlNode=null)
		{
			this.InitializeComponent();

            string visibleExp = "";
            if (ControlNode != null)
            {
                visibleExp = ControlNode.GetValue("Visible");
            }
            this.model = new Model(new WeakReference(this), path, visibleExp);
            this.DataContext = model;
		}

        private void TextBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Selects index 0, the header, and validates through the first row. Since
        /// ValidatedContent() checks the rules on the row's container, this checks the table-level
        /// rules. Reading Items here also reloads the rows when the list is empty, which the row
        /// commands rely on when they call this with null arguments.
        /// </summary>
        public void tableControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.table.SelectedIndex = 0;
            if (this.model != null && this.model.Items.Count > 0)
            {
                if (this.model.Items[0] != null)
                {
                    this.model.Items[0].ValidatedContent();
                }
            }
        }

        /// <summary>
        /// When a cell text box loses focus with an empty value, the Value change is raised again
        /// so the binding reads the stored value once more. The box's DataContext has to be a
        /// CellDataModel.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = (sender as System.Windows.Controls.TextBox);
            Model.CellDataModel cellcontext = txt.DataContext as Model.CellDataModel;
            if (string.IsNullOrEmpty(cellcontext.GetValue("Value").ToSafeString()))
            {
                cellcontext.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Leaves exactly one row marked selected, the one at SelectedIndex − 1. Selecting the
        /// header (0) leaves the row states as they are.
        /// </summary>
        private void table_GotFocus(object sender, RoutedEventArgs e)
        {
            XTable Table = sender as XTable;
            if (Table == null || Table.Rows.Count == 0)
                return;
            if (Table.SelectedIndex > 0)
            {
                foreach (XTableRow row in Table.Rows)
                {
                    row.IsSelected = false;
                }
                Table.Rows[Table.SelectedIndex - 1].IsSelected = true;
            }
        }
        /// <summary>
        /// 上下滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void table_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Raises a new MouseWheel event from the table with the same delta as the preview
            // event it received.
            MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            arg.RoutedEvent = MouseWheelEvent;
            arg.Source = sender;
            (sender as XTable).RaiseEvent(arg);
        }

        /// <summary>
        /// table数据模型
        /// </summary>
        public partial class Model : DataModel
        {
            /// <summary>
            /// _columns and _items are swapped in by InitColumns and refilled by InitItems. _parent
            /// points weakly at the TableControl that owns the templates and the grid.
            /// </summary>
            private ColumnCollection _columns = new ColumnCollection();
            private ObservableCollection<RowDataModel> _items = new ObservableCollection<RowDataModel>();
            private WeakReference _parent;
            /// <summary>
            /// The constructor builds the columns at once and marks the table node IsChanged=True.
            /// </summary>
            public Model(WeakReference parent, string path, string visibleExp = null)
                : base(path)
            {
                _parent = parent;
                _visibleExp = visibleExp;
                InitColumns();
                this.SetValue("IsChanged", Boolean.TrueString, true);
            }
            public ColumnCollection Columns
            {
                get { return _columns; }
                set { SetProperty(ref _columns, value, "Columns"); }
            }
            public ObservableCollection<RowDataModel> Items
            {
                // Every read can load rows, since InitItems runs first. It returns at once when
                // rows exist and IsReload is not set; otherwise it adds rows from XML.
                get {                   
                    InitItems();
                    return _items; 
                }
                set { SetProperty(ref _items, value, "Items"); }
            }

            private string errorText;

            public string ErrorText
            {
                get
                {
                    // When the node has an ErrorText attribute the text is stored in XML and the
                    // field is only used for the change notification. Otherwise the field alone
                    // holds it.
                    if ((Node as XmlElement).HasAttribute("ErrorText"))
                    {
                        return GetValue("ErrorText", "ErrorText").ToSafeString();
                    }
                    return errorText;
                }
                set
                {
                    if ((Node as XmlElement).HasAttribute("ErrorText"))
                    {
                        SetValue("ErrorText", value, false);
                    }
                    SetProperty(ref errorText, value, "ErrorText");
                }
            }

            private string _visibleExp;
            /// <summary>
            /// An empty expression means visible; otherwise EvalExpression is evaluated on each
            /// read.
            /// </summary>
            public bool Visible
            {
                get
                {
                    if (string.IsNullOrEmpty(_visibleExp))
                    {
                        return true;
                    }
                    else
                    {
                        return EvalExpression(_visibleExp, "Visible");
                    }
                }
            }

            private bool isReload;
            public bool IsReload
            {
                get
                {                    
                    // Reading this property works as a trigger. When the node's IsReload is true,
                    // columns and rows are rebuilt and the attribute is reset to False, after
                    // InitItems has read it. The getter returns false on every path.
                    if ((Node as XmlElement).HasAttribute("IsReload"))
                    {
                        if (GetValueAsBoolean("IsReload", "IsReload"))
                        {
                            InitColumns();
                            InitItems();
                            this.SetValue("IsReload", Boolean.FalseString, false);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
                set
                {
                    SetProperty(ref isReload, value, "IsReload");
                }
            }

            private bool isShowAddDel;
            public bool IsShowAddDel
            {
                get
                {
                    // In the 投标 solution type the flag is forced off; otherwise it keeps the value
                    // InitColumns set.
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        isShowAddDel = false;
                    }
                    return isShowAddDel;
                }
                set
                {
                    SetProperty(ref isShowAddDel, value, "IsShowAddDel");
                }
            }

            private bool isShowDeleteOnly;
            public bool IsShowDeleteOnly
            {
                get
                {
                    // The getter goes through the property setter here, so a read in 投标 mode can
                    // also raise a change notification.
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        IsShowDeleteOnly = false;
                    }
                    return isShowDeleteOnly;
                }
                set
                {
                    SetProperty(ref isShowDeleteOnly, value, "IsShowDeleteOnly");
                }
            }

            private bool isShowAddChild;
            public bool IsShowAddChild
            {
                get
                {
                    // The button is forced off in 投标 mode.
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        isShowAddChild = false;
                    }
                    // When the table node's 评审类型 is 通过制 or 合格制, reading this hides the button and
                    // deletes every child Item under each row Item in the XML. The RowDataModel
                    // list is not changed here.
                    if (this.Node.GetValue("评审类型") == "通过制" || this.Node.GetValue("评审类型") == "合格制")
                    {
                        isShowAddChild = false;
                        foreach (XmlNode node in this.Node.SelectNodes("Item"))
                        {
                            if (node.SelectNodes("Item").Count != 0)
                                ClearChild(node);
                        }
                    }
                    return isShowAddChild;
                }
                set
                {
                    SetProperty(ref isShowAddChild, value, "IsShowAddChild");
                }
            }

            /// <summary>
            /// Removes the first child Item and recurses until none remain, one removal per call,
            /// so the recursion depth equals the number of child Items.
            /// </summary>
            private void ClearChild(System.Xml.XmlNode pNode) 
            {
                foreach (XmlNode node in pNode.SelectNodes("Item"))
                {
                    pNode.RemoveChild(node);
                    break;
                }
                if (pNode.SelectNodes("Item").Count > 0)
                    ClearChild(pNode);
            }
            private bool isShowMove;
            public bool IsShowMove
            {
                get
                {
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        isShowMove = false;
                    }
                    return isShowMove;
                }
                set
                {
                    SetProperty(ref isShowMove, value, "IsShowMove");
                }
            }

            private bool isShowReSet;
            public bool IsShowReSet
            {
                get
                {
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        isShowReSet = false;
                    }
                    return isShowReSet;
                }
                set
                {
                    SetProperty(ref isShowReSet, value, "IsShowReSet");
                }
            }            
            /// <summary>
            /// Defaults to true in InitColumns when Controls has no IsShowErrortxt child.
            /// </summary>
            private bool isShowErrortxt;
            public bool IsShowErrortxt
            {
                get
                {
                    return isShowErrortxt;
                }
                set
                {
                    SetProperty(ref isShowErrortxt, value, "IsShowErrortxt");
                }
            }            
            /// <summary>
            /// Next Default child position for AddForeachChild. It starts at 0 and is only ever
            /// increased.
            /// </summary>
            private int _indexCount = 0;
            /// <summary>
            /// Builds a new ColumnCollection and swaps it in whole, then rebuilds the grid. Each
            /// button flag is read as a boolean from a same-named child of Controls. Missing flags
            /// are off, except IsShowErrortxt, which defaults to on. Without a Controls node no
            /// flags change and the column set is empty, yet the grid is still rebuilt.
            /// </summary>
            public void InitColumns()
            {
                ColumnCollection temp = new ColumnCollection();
                if (this.Node.GetExtensionNode("Controls") != null)
                {
                    XmlNode controlNode = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowAddDel");
                    if (controlNode != null)
                    {
                        this.IsShowAddDel = controlNode.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowAddDel = false;
                    }
                    XmlNode controlNode1 = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowDeleteOnly");
                    if (controlNode1 != null)
                    {
                        this.IsShowDeleteOnly = controlNode1.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowDeleteOnly = false;
                    }
                    XmlNode controlNode2 = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowAddChild");
                    if (controlNode2 != null)
                    {
                        this.IsShowAddChild = controlNode2.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowAddChild = false;
                    }
                    XmlNode controlNode3 = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowMove");
                    if (controlNode3 != null)
                    {
                        this.IsShowMove = controlNode3.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowMove = false;
                    }
                    XmlNode controlNode4 = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowReSet");
                    if (controlNode4 != null)
                    {
                        this.IsShowReSet = controlNode4.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowReSet = false;
                    }
                    XmlNode controlNode5 = this.Node.GetExtensionNode("Controls").SelectSingleNode("IsShowErrortxt");
                    if (controlNode5 != null)
                    {
                        this.IsShowErrortxt = controlNode5.GetValueAsBoolean(".");
                    }
                    else
                    {
                        this.IsShowErrortxt = true;
                    }
                    XmlNode headerNode = this.Node.GetExtensionNode("Controls").SelectSingleNode("Header");
                    if (headerNode != null)
                    {
                        // A row number column bound to RowDataModel.Index comes first unless
                        // Header has IsShowRowNO set to false.
                        if (headerNode.Attributes["IsShowRowNO"] == null || (headerNode.Attributes["IsShowRowNO"] != null && headerNode.GetValueAsBoolean("IsShowRowNO")))
                        {
                            //初始化默认列
                            XTableColumn column = new XTableColumn();
                            column.ContentTemplate = (_parent.Target as System.Windows.Controls.UserControl).FindResource("TextBlockColTemplate") as DataTemplate;
                            column.Header = new ValueHolder<string>("序号");
                            column.Width = new GridLength(40, GridUnitType.Pixel);
                            column.Binding = new Binding("Index");
                            column.Binding.Mode = BindingMode.OneWay;
                            column.Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            column.Binding.NotifyOnValidationError = true;
                            column.Binding.ValidatesOnDataErrors = true;
                            temp.Add(column);
                        }
                        // Each Header child becomes a column bound by its element name, so the
                        // row's dynamic member read returns that cell.
                        foreach (XmlNode child in headerNode.ChildNodes)
                        {
                            XTableColumn column = new XTableColumn();
                            column.ContentTemplate = (_parent.Target as System.Windows.Controls.UserControl).FindResource("TextBoxColTemplate") as DataTemplate;

                            // 根据列类型存放不同模板
                            if (!string.IsNullOrEmpty(child.GetValue("Type")))
                            {
                                string type = child.GetValue("Type");
                                // Type picks the resource "<Type>ColTemplate"; for example, Type
                                // Check uses CheckColTemplate. FindResource throws when no such
                                // resource exists.
                                column.ContentTemplate = (_parent.Target as System.Windows.Controls.UserControl).FindResource(type + "ColTemplate") as DataTemplate;
                            }

                            column.Header = new HeaderDataModel(child);
                            // Header visibility works as follows. With no IsVisible attribute, the
                            // column is shown. With IsVisible_Expr, Calucate evaluates the
                            // expression after every 縣 is replaced by the table's GUID. Otherwise
                            // IsVisible is parsed, and an empty value counts as shown.
                            if ((child as XmlElement).HasAttribute("IsVisible"))
                            {
                                if (child.Attributes["IsVisible_Expr"] == null)
                                {
                                    if (!string.IsNullOrEmpty(child.GetValue("IsVisible")))
                                    {
                                        column.IsVisibleHeaderCell = child.GetValueAsBoolean("IsVisible");
                                    }
                                    else
                                    {
                                        column.IsVisibleHeaderCell = true;
                                    }
                                }
                                else
                                {                                    
                                    column.IsVisibleHeaderCell = Calucate(child.GetValue("IsVisible_Expr").Replace("縣", this.Node.GetSafeAttributeValue("GUID")), null).ToSafeBoolean();
                                }
                            }
                            else
                            {
                                column.IsVisibleHeaderCell = true;
                            }
                            // Enums lists the options separated by ';'; for example, "A;B;C" gives
                            // three choices.
                            if (!string.IsNullOrEmpty(child.GetValue("Enums")))
                            {
                                List<string> enums = new List<string>();
                                string enumstr = child.GetValue("Enums");
                                if (!string.IsNullOrEmpty(enumstr))
                                {
                                    string[] tmparr = enumstr.Split(new char[] { ';' });
                                    enums.AddRange(tmparr);
                                }
                                column.CellEnums = enums;
                            }
                            // The cell binding is two-way and updates on every change, with
                            // validation errors reported.
                            column.Binding = new Binding(child.Name);
                            column.Binding.Mode = BindingMode.TwoWay;
                            column.Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            column.Binding.NotifyOnValidationError = true;
                            column.Binding.ValidatesOnDataErrors = true;
                            column.IsTransitive = false;
                            if (!string.IsNullOrEmpty(child.GetValue("Group")))
                            {
                                column.IsGrouped = Convert.ToBoolean(child.GetValue("Group"));
                            }
                            // Visible columns with a Width get star sizing. A Width of "0" means
                            // DefaultWidth stars, or 2 stars when that is empty. For example,
                            // Width 3 gives 3* and Width 0 with no DefaultWidth gives 2*. Hidden
                            // columns get a width of 0 stars, and "0" is written to the table
                            // node's Width.
                            if (column.IsVisibleHeaderCell)
                            {
                                string width = child.GetValue("Width");
                                string defaultWidth = child.GetValue("DefaultWidth");
                                if (!string.IsNullOrEmpty(width))
                                {
                                    //修改如果为0代表默认，默认使用星号宽度 为2
                                    if (width.Equals("0"))
                                    {
                                        column.Width = new GridLength(Convert.ToDouble(string.IsNullOrEmpty(defaultWidth) ? "2" : defaultWidth), GridUnitType.Star);
                                    }
                                    else
                                    {
                                        column.Width = new GridLength(Convert.ToDouble(width), GridUnitType.Star);
                                    }
                                }
                            }
                            else 
                            {
                                column.Width = new GridLength(0, GridUnitType.Star);
                                SetValue("Width", "0", false);
                            }
                            temp.Add(column);
                        }
                    }
                }                
                // Create builds the grid from the new Columns, so the swap has to come first.
                this.Columns = temp;
                ((_parent.Target as TableControl).FindName("table") as XTable).Create();
            }

            //根据GUID标识去生成Item节点对象
            public void InitItems()
            {
                // Rows are loaded once and skipped while rows exist and IsReload is not set. When
                // the XML has no Item, the Controls/Default items are copied in first. Top-level
                // Items get a GUID. Each top-level Item and each of its direct child Items then
                // becomes a row, and deeper levels are ignored.
                if (_items.Count > 0 && !GetValueAsBoolean("IsReload", "IsReload"))
                {
                    return; //已经读取过数据
                }
                bool isAdd = true;
                if (_items.Count > 0 && GetValueAsBoolean("IsReload", "IsReload"))
                {
                    isAdd = false;
                }
                if (this.Node.SelectNodes("Item").Count == 0)
                {
                    //写入默认条款 数据读取功能模块                    
                    foreach (XmlElement node in this.Node.GetExtensionNode("Controls").SelectNodes("Default/Item"))
                    {
                        this.Node.AppendChild(node.Clone());
                    }
                }
                InitGUID();
                // Parents are added before their children, so Items is a flat list in display
                // order: A, A.1, A.2, B. The index helpers below rely on that order.
                foreach (XmlNode node in this.Node.SelectNodes("Item"))
                {
                    RowDataModel row = InitSingleItem(node, isAdd, null);
                    foreach (XmlNode node1 in node.SelectNodes("Item"))
                    {
                        InitSingleItem(node1, isAdd, row);
                    }
                }
                // The AddChildNode button is enabled once at least one row exists.
                Button btn = (_parent.Target as System.Windows.Controls.UserControl).FindName("AddChildNode") as Button;
                if (_items.Count > 0)
                {                     
                    if (btn != null)
                    {
                        btn.IsEnabled = true;
                    }
                    else 
                    {
                        btn.IsEnabled = false;
                    }
                    
                }                
                else
                {                    
                    btn.IsEnabled = false;
                }
            }
            //初始化当个节点对象
            private RowDataModel InitSingleItem(XmlNode item, bool isAdd, RowDataModel pObj)
            {
                // Each row runs ItemChange before every value read and gets a write hook. Any
                // write marks the table node IsModified when it has that attribute. Writing 参与评审
                // switches the row's 项数: True makes it non-editable and sets it to its Maximum,
                // and False makes it editable and resets it to "0".
                RowDataModel newItem = new RowDataModel(item, new WeakReference(this));
                if (pObj != null)
                {
                    newItem.FatherNode = pObj;
                }
                newItem.BeforeGetValue += new BaseDataModel.AlterValueHandler(ItemChange);
                newItem.AfterSetValue += new BaseDataModel.AlterValueHandler(
                (string _item, ref object value, ref bool handler) =>
                {
                    if (this.Node.Attributes["IsModified"] != null)
                    {
                        (this.Node as XmlElement).SetAttribute("IsModified", bool.TrueString);
                    }
                    //是否参与评审
                    if (_item == "参与评审" && System.Convert.ToBoolean(value) == true)
                    {
                        XmlElement itemXml = (item as XmlElement).SelectSingleNode("项数") as XmlElement;
                        itemXml.SetAttribute("Editable", "False");
                        //赋值，项数改为不可编辑状态
                        new DataModel(itemXml.GetXPath()).SetValue("Editable", (bool)value, false);
                        // SetValue writes to this Model's own node, so _node points at the row
                        // Item just long enough to write that row's 项数, and is then restored.
                        XmlNode tNode = this._node;
                        this._node = item;
                        this.SetValue("项数", itemXml.GetAttribute("Maximum"), true);
                        this._node = tNode;
                    }
                    else if (_item == "参与评审" && System.Convert.ToBoolean(value) == false)
                    {
                        XmlElement itemXml = (item as XmlElement).SelectSingleNode("项数") as XmlElement;
                        itemXml.SetAttribute("Editable", "True");
                        //赋值，项数改为可编辑状态
                        new DataModel(itemXml.GetXPath()).SetValue("Editable", (bool)value, false);

                        XmlNode tNode = this._node;
                        this._node = item;
                        this.SetValue("项数", "0", true);
                        this._node = tNode;
                    }
                });
                // A row is added to Items only when no existing row has the same GUID, so a reload
                // does not duplicate rows. The parent's Children receives the new row either way.
                if (!IsContainsItem(item))
                {
                    _items.Add(newItem);
                }
                 
                if (pObj != null)
                {
                    pObj.Children.Add(newItem);
                }
                return newItem;
            }
            //检查节点是否存在
            private bool IsContainsItem(XmlNode item)
            {
                // Searches the loaded rows from the end for an equal non-empty GUID. Rows without
                // a GUID never match, and any exception yields false.
                bool isContained = false;
                try {
                    for (int i = (_items.Count-1); i >= 0; i--)
                    {
                        string guid = _items[i].Node.GetValue("GUID");
                        if (!string.IsNullOrEmpty(guid))
                        {
                            if (guid.Equals(item.GetValue("GUID")))
                            {

                                return true;
                            }
                        }
                    }
                }
                catch {
                    isContained = false;
                }
                return isContained;
            }

            //对于没有GUID字段的节点自动创建添加上
            private void InitGUID()
            {
                // Only top-level Items get a generated GUID; child Items are not given one here.
                if (this.Node.SelectNodes("Item").Count != 0)
                {
                    foreach (XmlElement node in this.Node.SelectNodes("Item"))
                    {
                        if (!node.HasAttribute("GUID"))
                        {                            
                            node.SetAttribute("GUID", GuidHepler.GetGuid());
                        }
                    }
                }
            }

            /// <summary>
            /// Each read returns a new command bound to the handler.
            /// </summary>
            public RelayCommand AddNodeCommand
            {
                get
                {
                    return new RelayCommand(AddNodeHandler);
                }
            }
            //添加节点
            private void AddNodeHandler(object sender)
            {
                // Adds a row copied from Extension/Controls/NewRowTemplate/Item with a new GUID,
                // or shows a warning when no template exists. With IsInsertAfter true on the table
                // node, the row goes next to the selected top-level Item; otherwise it is
                // appended. It is recorded as type 1, top-level 序号 values are renumbered, and the
                // list is reloaded and the grid rebuilt.
                ObservableCollection<RowDataModel> temps = this.Items;

                XmlNode newNode = this.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                if (newNode != null)
                {
                    XmlNode addNode = newNode.Clone();
                    if (!(addNode as XmlElement).HasAttribute("GUID"))
                    {
                        XmlAttribute attr1 = this.Node.OwnerDocument.CreateAttribute("GUID");
                        addNode.Attributes.Append(attr1);
                    }
                    (addNode as XmlElement).SetAttribute("GUID", GuidHepler.GetGuid());
                    // An Item with CanInsertAfter=false takes the new row before it instead of
                    // after.
                    if (Node.Attributes["IsInsertAfter"] != null && Node.GetValueAsBoolean("IsInsertAfter"))
                    {
                        TableControl tableControl = _parent.Target as TableControl;
                        if (tableControl != null)
                        {
                            if (tableControl.table != null)
                            {
                                // SelectedIndex 0, the header, counts as the first Item.
                                // SelectedIndex n maps to top-level Item n−1.
                                XmlNode sltNode = this.Node.SelectNodes("Item").Item(tableControl.table.SelectedIndex == 0 ? 0 : tableControl.table.SelectedIndex - 1);
                                if (sltNode.Attributes["CanInsertAfter"] != null && !sltNode.GetValueAsBoolean("CanInsertAfter"))
                                {
                                    this.Node.InsertBefore(addNode, sltNode);
                                }
                                else
                                {
                                    this.Node.InsertAfter(addNode, sltNode);
                                }
                                // In memory the new row goes to index SelectedIndex, just after
                                // the selected row at SelectedIndex − 1.
                                RowDataModel row = new RowDataModel(addNode, new WeakReference(this));
                                int idx = this.Items.IndexOf(row);
                                if (idx > -1)
                                {
                                    temps.Insert(idx, row);
                                }
                                else
                                {
                                    //插入后，触发后续节点集合变更的CollectionChanged事件，需要将变更生成到答疑列表
                                    temps.Insert(tableControl.table.SelectedIndex, row);
                                }

                                //添加到答疑列表
                                AddChangeToAnswerList(addNode, "", "", row.Index, 1);

                                if ((this.Node as XmlElement).HasAttribute("IsChanged"))
                                {
                                    //存储类型是 节点
                                    new DataModel(Node).SetValue("IsChanged", Boolean.TrueString, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        this.Node.AppendChild(addNode);
                        RowDataModel row = new RowDataModel(addNode, new WeakReference(this));
                        int idx = this.Items.IndexOf(row);
                        if (idx > -1)
                        {
                            temps.Insert(idx, row);
                        }
                        else
                        {
                            //插入后，触发后续节点集合变更的CollectionChanged事件，需要将变更生成到答疑列表
                            temps.Add(row);
                        }

                        //添加到答疑列表
                        AddChangeToAnswerList(addNode, "", "", row.Index, 1);

                        if ((this.Node as XmlElement).HasAttribute("IsChanged"))
                        {
                            //存储类型是 节点
                            new DataModel(Node).SetValue("IsChanged", Boolean.TrueString, true);
                        }
                    }

                    // Renumbers top-level 序号 as 1, 2, 3… in document order; hidden Items are
                    // counted too.
                    int currentIdex = 0;
                    foreach (XmlNode node in this.Node.SelectNodes("Item"))
                    {
                        currentIdex++;
                        foreach (XmlElement childNode in node.ChildNodes)
                        {
                            if (childNode.Name == "序号")
                            {
                                childNode.SetAttribute("Value", currentIdex.ToString());
                            }
                        }
                    }
                }
                else
                {
                    MessageInfo.ShowWarningInfo("请检查模板文件，该数据没有配置新增项模板");
                }

                // temps is the same collection as _items, so this empties both. The following
                // Items read in tableControl_Loaded then refills the list from XML through
                // InitItems.
                _items.Clear();
                Items = temps;
                //刷新table
                XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                (_parent.Target as TableControl).tableControl_Loaded(null, null);
                // Rebuilds the grid after the rows have been reloaded.
                f1.Create();
            }

            public RelayCommand AddChildNodeCommand
            {
                get
                {
                    return new RelayCommand(AddChildNodeHandler);
                }
            }

            public RelayCommand MoveUpNodeCommand
            {
                get
                {
                    return new RelayCommand(MoveUpNodeHandler);
                }
            }

            public RelayCommand MoveDownNodeCommand
            {
                get
                {
                    return new RelayCommand(MoveDownNodeHandler);
                }
            }


            public RelayCommand ReSetNodeCommand
            {
                get
                {
                    return new RelayCommand(ReSetNodeHandler);
                }
            }

            /// <summary>
            /// Maps a 0-based visible position to a top-level Item by walking visible top-level
            /// Items and their children in display order. A position on a child returns the child's
            /// parent, and a position past the end returns null. For example, with A(A1, A2) and B,
            /// positions 0, 1 and 2 give A and position 3 gives B.
            /// </summary>
            private XmlNode GetVisibleNodeByVisibledIndex(int idx)
            {
                int visibledIndex = 0;
                foreach (XmlNode parent in this.Node.SelectNodes("Item"))
                {
                    bool bvisible1 = true;
                    bool bvisible2 = true;
                    if (parent.Attributes["Visible"] != null)
                    {
                        bvisible1 = new DataModel(parent).GetValueAsBoolean("Visible", null);
                    }
                    if (bvisible1)
                    {
                        if (visibledIndex == idx)
                        {
                            return parent;
                        }
                        else
                        {
                            visibledIndex++;
                            foreach (XmlNode child in parent.SelectNodes("Item"))
                            {
                                bvisible2 = true;
                                if (parent.Attributes["Visible"] != null)
                                {
                                    bvisible2 = new DataModel(parent).GetValueAsBoolean("Visible", null);
                                }
                                if (bvisible2)
                                {
                                    if (visibledIndex == idx)
                                    {
                                        return parent;
                                    }
                                    else
                                    {
                                        visibledIndex++;
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }

            private int GetParentIndex(int totalIndex, ref XmlNode selectedItem)
            {
                int containIndex = 0;
                int parentIndex = 0;
                try
                {
                    foreach (XmlNode node in this.Node.SelectNodes("Item"))
                    {
                        if (containIndex == totalIndex)
                        {
                            selectedItem = node;
                            return parentIndex;
                        }
                        foreach (XmlNode node1 in node.SelectNodes("Item"))
                        {
                            containIndex++;
                            if (containIndex == totalIndex)
                            {
                                selectedItem = node;
                                return parentIndex;
                            }
                        }

                        if (node.Attributes["Visible"] == null || new DataModel(node).GetValueAsBoolean("Visible", null))
                        {
                            containIndex++;
                            parentIndex++;
                        }
                    }
                }
                catch
                {
                    containIndex = 0;
                }

                return containIndex;
            }
            /// <summary>
            /// Turns a 0-based flat position into the index of its top-level Item. Top-level Items
            /// whose Visible is false add to neither count. For example, with A(A1, A2) and B,
            /// positions 0, 1 and 2 give 0 and position 3 gives 1. A position that is never reached
            /// returns the final position count.
            /// </summary>
            private int GetParentIndex(int totalIndex)
            {
                int containIndex = 0;
                int parentIndex = 0;
                try
                {
                    foreach (XmlNode node in this.Node.SelectNodes("Item"))
                    {
                        if (containIndex == totalIndex)
                        {
                            return parentIndex;
                        }
                        foreach (XmlNode node1 in node.SelectNodes("Item"))
                        {
                            containIndex++;
                            if (containIndex == totalIndex)
                            {
                                return parentIndex;
                            }
                        }
                        if (node.Attributes["Visible"] == null || new DataModel(node).GetValueAsBoolean("Visible", null))
                        {
                            containIndex++;
                            parentIndex++;
                        }
                    }
                }
                catch
                {
                    containIndex = 0;
                }
                return containIndex;
            }

            /// <summary>
            /// Returns true when the 0-based flat position falls on a top-level Item, and false on
            /// a child or past the end. For example, with A(A1) and B, position 0 gives true, 1
            /// gives false and 2 gives true. Every top-level Item is counted here, hidden or not.
            /// </summary>
            private bool IsParentNode(int totalIndex)
            {
                bool isParentNode = false;
                int containIndex = 0;
                try
                {
                    foreach (XmlNode node in this.Node.SelectNodes("Item"))
                    {
                        if (containIndex == totalIndex)
                        {
                            return true;
                        }
                        foreach (XmlNode node1 in node.SelectNodes("Item"))
                        {
                            containIndex++;
                            if (containIndex == totalIndex)
                            {
                                return false;
                            }
                        }
                        containIndex++;
                    }
                }
                catch
                {
                    isParentNode = false;
                }

                return isParentNode;
            }
            /// <summary>
            /// Takes the 1-based SelectedIndex and, for a child row, returns its 0-based place
            /// among its siblings. For example, with A(A1, A2) and B, 2 gives 0 and 3 gives 1.
            /// Positions on top-level rows return the total row count.
            /// </summary>
            private int GetCurruntIndex(int totalIndex)
            {
                int containIndex = 0;
                int parentIndex = 0;
                try
                {
                    foreach (XmlNode node in this.Node.SelectNodes("Item"))
                    {
                        containIndex++;
                        parentIndex = 0;
                        foreach (XmlNode node1 in node.SelectNodes("Item"))
                        {
                            containIndex++;
                            if (containIndex == totalIndex)
                            {
                                return parentIndex;
                            }
                            parentIndex++;
                        }
                    }
                }
                catch
                {
                    containIndex = 0;
                }

                return containIndex;
            }
            //添加子节点
            private void AddChildNodeHandler(object sender)
            {

                // Adds a template child under the top-level Item that holds the selected row,
                // after its last child Item, or after its last child node when it has none. The
                // parent's NeedCalculate cells get Expr from CalculateExpr, and Group cells copy
                // the parent's 备注 Value. The new child's 项数 starts at 1. Children are renumbered
                // "<parent 序号>.<n>"; for example, parent 2 with three children gives 2.1, 2.2 and
                // 2.3.
                ObservableCollection<RowDataModel> temps = this.Items;

                if (this._parent.Target != null)
                {
                    TableControl tableControl = this._parent.Target as TableControl;
                    if (tableControl != null)
                    {
                        if (tableControl.table != null)
                        {
                            // SelectedIndex − 1 is the 0-based flat position; a selected child
                            // resolves to its top-level parent.
                            XmlNode parentNode = this.Node.SelectNodes("Item").Item(GetParentIndex(tableControl.table.SelectedIndex - 1));

                            XmlNode newNode = this.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                            if (parentNode == null)
                            {
                                MessageInfo.Warning("请选择要添加的节点位置");
                                return;
                            }
                            XmlNode addNode = newNode.Clone();
                            (addNode as XmlElement).SetAttribute("GUID", GuidHepler.GetGuid());

                            // Appending after the last existing child Item keeps the new row at
                            // the end of its siblings.
                            if (parentNode.SelectNodes("Item").Count > 0)
                            {
                                parentNode.InsertAfter(addNode, parentNode.SelectNodes("Item").Item(parentNode.SelectNodes("Item").Count - 1));
                            }
                            else 
                            {
                                parentNode.InsertAfter(addNode, parentNode.ChildNodes[parentNode.ChildNodes.Count-1]);
                            }

                            foreach (XmlNode node in this.Node.SelectSingleNode("Extension/Controls/Header").ChildNodes)
                            {
                                if (node.Attributes["NeedCalculate"] != null && node.GetValueAsBoolean("NeedCalculate"))
                                {
                                    if ((parentNode.SelectSingleNode(node.Name) as XmlElement).Attributes["Expr"] == null)
                                    {
                                        (parentNode.SelectSingleNode(node.Name) as XmlElement).SetAttribute("Expr", node.GetValue("CalculateExpr"));
                                    }
                                }

                                //更新分组列表
                                if (node.GetValue("Group") == "True")
                                {
                                    (parentNode.SelectSingleNode(node.Name) as XmlElement).SetAttribute("Value", parentNode.SelectSingleNode("备注").GetValue("Value"));
                                }
                            }
                            foreach (XmlElement childNode in addNode.ChildNodes)
                            {
                                if (childNode.Name == "项数")
                                {
                                    childNode.SetAttribute("Value", "1");
                                }
                            }
                            int currentIdex = 0;
                            foreach (XmlNode node in parentNode.SelectNodes("Item"))
                            {
                                currentIdex++;
                                foreach (XmlElement childNode in node.ChildNodes)
                                {
                                    if (childNode.Name == "序号")
                                    {
                                        childNode.SetAttribute("Value", parentNode.SelectSingleNode("序号").GetValue("Value") + "." + currentIdex);
                                    }
                                }
                            }

                            RowDataModel obj = new RowDataModel(addNode, new WeakReference(this));

                            if (tableControl.table.SelectedIndex > -1)
                            {
                                temps.Insert(tableControl.table.SelectedIndex, obj);
                            }
                            else
                            {
                                temps.Add(obj);
                            }
                            // The index recorded here is the row's 0-based list position, whereas
                            // AddNodeHandler records row.Index.
                            int idx = Items.IndexOf(obj);
                            AddChangeToAnswerList(addNode, "", "", idx, 2);

                        }
                    }
                }


                _items.Clear();
                Items = temps;
                //刷新table
                XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                (_parent.Target as TableControl).tableControl_Loaded(null, null);
                f1.Create();
            }
            private void MoveUpNodeHandler(object sender)
            {
                // Swaps the selected top-level Item with the visible one before it and marks
                // IsChanged on the table. When the MovePath target has Extension/Controls and
                // IsCanMove allows it, the Control elements with the same GUIDs are swapped there
                // as well. It then raises IsChanged on 示范文本/招标, four levels above the table,
                // reloads the rows and moves the selection up one.
                ObservableCollection<RowDataModel> temps = this.Items;

                if (this._parent.Target != null)
                {
                    TableControl tableControl = this._parent.Target as TableControl;
                    if (tableControl != null)
                    {
                        if (tableControl.table != null)
                        {
                            int selectedIndex = tableControl.table.SelectedIndex;
                            //表格的第0项为标题行，第1项为第一条数据
                            if (selectedIndex == 1)
                            {
                                MessageInfo.Warning("已经是第一项，无法上移");
                                return;
                            }

                            XmlNode selectedNode = GetVisibleNodeByVisibledIndex(selectedIndex - 1);
                            

                            if (selectedNode == null)
                            {
                                MessageInfo.Warning("请选择要移动的节点位置");
                                return;
                            }

                            // The swap removes the selected Item, puts it where the previous Item
                            // was, and then inserts the previous Item after it. For example, A, B,
                            // C with B selected gives B, A, C.
                            XmlNode beforeItemNode = GetVisibleNodeByVisibledIndex(selectedIndex - 2);
                            if (beforeItemNode != null)
                            {
                                this.Node.RemoveChild(selectedNode);
                                this.Node.ReplaceChild(selectedNode, beforeItemNode);
                                this.Node.InsertAfter(beforeItemNode, selectedNode);
                                new DataModel(Node).SetValue("IsChanged", "True", false);
                            }

                            // The target path is MovePath, filtered to [@Filter='<MoveFilter>']
                            // when a filter is set.
                            string movefilter = Node.GetValue("MoveFilter");
                            string patternFilePath = string.IsNullOrEmpty(movefilter) ? Node.GetValue("MovePath") : (Node.GetValue("MovePath") + "[@Filter='" + movefilter + "']");
                            string unMove = Node.GetValue("UnMove");
                            DataModel tZBFile = new DataModel(patternFilePath);
                            XmlNode ZBControlNode = tZBFile.Node.SelectSingleNode("Extension/Controls");
                            if (ZBControlNode != null)
                            {
                                if (IsCanMove(selectedNode, beforeItemNode, unMove.Split(new char[]{ ',' })))
                                {
                                    XmlNode selectedNodeZB = ZBControlNode.SelectSingleNode("Control[@GUID='" + selectedNode.GetValue("GUID") + "']");
                                    XmlNode beforeItemNodeZB = ZBControlNode.SelectSingleNode("Control[@GUID='" + beforeItemNode.GetValue("GUID") + "']");
                                    if (selectedNodeZB != null && beforeItemNodeZB != null)
                                    {
                                        ZBControlNode.RemoveChild(selectedNodeZB);
                                        ZBControlNode.ReplaceChild(selectedNodeZB, beforeItemNodeZB);
                                        ZBControlNode.InsertAfter(beforeItemNodeZB, selectedNodeZB);
                                    }
                                }
                            }

                            new DataModel(this.Node.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode("示范文本/招标")).SetValue("IsChanged", "True", false);
                            //重新加载table的数据
                            _items.Clear();
                            Items = temps;
                            //刷新table
                            XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                            (_parent.Target as TableControl).tableControl_Loaded(null, null);
                            f1.Create();
                            //重新设置选中索引
                            tableControl.table.SelectedIndex = selectedIndex > 1 ? selectedIndex - 1 : 1;
                            //设置当前行选中状态
                            tableControl.table.Rows[tableControl.table.SelectedIndex - 1].IsSelected = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Blocks the mirror swap when either Item's first child Value equals an UnMove entry,
            /// or when the previous Item has IsSynchronousData false (a missing value counts as
            /// true). Any exception also blocks it.
            /// </summary>
            private bool IsCanMove(XmlNode currentNode, XmlNode beforeItem, string[] values)
            {
                bool isCanMove = true;
                try
                {
                    foreach (string str in values)
                    {
                        if (currentNode.ChildNodes[0].GetValue("Value").Equals(str) || beforeItem.ChildNodes[0].GetValue("Value").Equals(str) || !(beforeItem.GetValue("IsSynchronousData").ToSafeBoolean(true)))
                        {
                            isCanMove = false;
                            break;
                        }
                    }
                }
                catch
                {
                    isCanMove = false;
                }
                return isCanMove;
            }
            private void MoveDownNodeHandler(object sender)
            {
                // Mirrors the move up: it swaps the selected Item with the next visible one,
                // repeats the swap on the MovePath Controls when allowed, reloads the rows and
                // moves the selection down one.
                ObservableCollection<RowDataModel> temps = this.Items;

                if (this._parent.Target != null)
                {
                    TableControl tableControl = this._parent.Target as TableControl;
                    if (tableControl != null)
                    {
                        if (tableControl.table != null)
                        {
                            int selectedIndex = tableControl.table.SelectedIndex;
                            // Selecting the last grid row stops the move, since its SelectedIndex
                            // equals Rows.Count.
                            if (selectedIndex == tableControl.table.Rows.Count)
                            {
                                MessageInfo.Warning("已经是最后一项，无法下移");
                                return;
                            }

                            XmlNode selectedNode = GetVisibleNodeByVisibledIndex(selectedIndex - 1);
                            if (selectedNode == null)
                            {
                                MessageInfo.Warning("请选择要移动的节点位置");
                                return;
                            }

                            // For example, A, B, C with B selected: removing B and putting it in
                            // C's place gives A, B, and inserting C before B gives A, C, B.
                            XmlNode beforeItemNode = GetVisibleNodeByVisibledIndex(selectedIndex);
                            if (beforeItemNode != null)
                            {
                                this.Node.RemoveChild(selectedNode);
                                this.Node.ReplaceChild(selectedNode, beforeItemNode);
                                this.Node.InsertBefore(beforeItemNode, selectedNode);
                                new DataModel(Node).SetValue("IsChanged", "True", false);
                            }

                            string movefilter = Node.GetValue("MoveFilter");
                            string patternFilePath = string.IsNullOrEmpty(movefilter) ? Node.GetValue("MovePath") : (Node.GetValue("MovePath") + "[@Filter='" + movefilter + "']");
                            string unMove = Node.GetValue("UnMove");
                            DataModel tZBFile = new DataModel(patternFilePath);
                            XmlNode ZBControlNode = tZBFile.Node.SelectSingleNode("Extension/Controls");
                            if (ZBControlNode != null)
                            {
                                if (IsCanMove(selectedNode, beforeItemNode, unMove.Split(new char[] { ',' })))
                                {
                                    XmlNode selectedNodeZB = ZBControlNode.SelectSingleNode("Control[@GUID='" + selectedNode.GetValue("GUID") + "']");
                                    XmlNode beforeItemNodeZB = ZBControlNode.SelectSingleNode("Control[@GUID='" + beforeItemNode.GetValue("GUID") + "']");
                                    if (selectedNodeZB != null && beforeItemNodeZB != null)
                                    {
                                        ZBControlNode.RemoveChild(selectedNodeZB);
                                        ZBControlNode.ReplaceChild(selectedNodeZB, beforeItemNodeZB);
                                        ZBControlNode.InsertBefore(beforeItemNodeZB, selectedNodeZB);
                                    }
                                }
                            }

                            new DataModel(this.Node.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode("示范文本/招标")).SetValue("IsChanged", "True", false);
                            //重新加载table的数据
                            _items.Clear();
                            Items = temps;
                            //刷新table
                            XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                            (_parent.Target as TableControl).tableControl_Loaded(null, null);
                            f1.Create();
                            // The selection follows the moved row, capped at the last row.
                            tableControl.table.SelectedIndex = selectedIndex < Items.Count ? selectedIndex + 1 : Items.Count;
                            tableControl.table.Rows[tableControl.table.SelectedIndex - 1].IsSelected = true;
                        }
                    }
                }

            }

            private int GetTotalVisibledRowCount(ObservableCollection<RowDataModel> Items)
            {
                int totalCount = 0;
                try {                    
                    foreach (RowDataModel row in Items) 
                    {
                        if (row.Node.Attributes["Visible"] == null || row.GetValueAsBoolean("Visible", null)) 
                        {
                            totalCount++;
                        }
                    }
                }
                catch (Exception) 
                {
                    totalCount = Items.Count;
                }
                return totalCount;
            }
            //还原默认
            private void ReSetNodeHandler(object sender)
            {
                // Removes the Item children, re-appends the Default items, empties the row list
                // and rebuilds through tableControl_Loaded.
                DelForeachChild();
                AddForeachChild();

                //重新加载table的数据
                _items.Clear();
                //刷新table
                XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                (_parent.Target as TableControl).tableControl_Loaded(null, null);
                f1.Create();
            }

            private void DelForeachChild()
            {
                // Removes Item children by recursion while the node has more than one child node;
                // children that are not Items, such as Extension, stay.
                if (this.Node.ChildNodes.Count > 1)
                {
                    foreach (XmlNode item in this.Node.ChildNodes)
                    {
                        if (item.Name.Equals("Item"))
                        {
                            this.Node.RemoveChild(item);
                            DelForeachChild();
                        }
                    }
                }
            }

            private void AddForeachChild()
            {
                // AppendChild of a node that is already in the document moves it, so Default items
                // are moved out of Default rather than copied.
                if (this.Node.SelectSingleNode("Extension/Controls/Default").ChildNodes.Count < _indexCount)
                {
                    //插入节点
                    this.Node.AppendChild(this.Node.SelectSingleNode("Extension/Controls/Default").ChildNodes[_indexCount]);
                    _indexCount++;
                    AddForeachChild();
                }
            }

            public RelayCommand DeleteCommand
            {
                get
                {
                    return new RelayCommand(DeleteHandler);
                }
            }
            //删除
            private void DeleteHandler(object sender)
            {
                // Sends a selection on a top-level row to deletion of that Item and its children,
                // and a selection on a child row to deletion of that child alone.
                TableControl tableControl = this._parent.Target as TableControl;
                if (tableControl != null)
                {
                    if (tableControl.table != null)
                    {
                        IsParentNode(tableControl.table.SelectedIndex - 1);
                        if (IsParentNode(tableControl.table.SelectedIndex - 1))
                        {
                            deleteItems(true, tableControl);
                        }
                        else
                        {
                            deleteItems(false, tableControl);
                        }
                    }
                }
            }

            public void deleteItems(bool IsParentNode, TableControl tableControl)
            {
                // Refuses to act when only one top-level Item is left and the first row is
                // selected, when the header is selected, or when the target Item is not marked
                // UserDefined=true. The actual removal runs in the confirmation callback. The 序号
                // renumbering, reload and rebuild below run after MessageInfo.Question returns.
                ObservableCollection<RowDataModel> temps = this.Items;

                if (this.Node.SelectNodes("Item").Count <= 1 && tableControl.table.SelectedIndex == 1)
                {
                    MessageInfo.Warning("至少保留一条数据");
                    return;
                }

                XmlNode item = null;
                if (tableControl.table.SelectedIndex == 0)
                {
                    MessageInfo.Warning("请选择要删除的节点");
                    return;
                }


                // GetParentIndex takes the 0-based position and GetCurruntIndex the 1-based
                // SelectedIndex, so both refer to the same selected row.
                int ParentIndex = GetParentIndex(tableControl.table.SelectedIndex - 1);
                int currentIndex = GetCurruntIndex(tableControl.table.SelectedIndex);

                if (IsParentNode)
                {
                    item = this.Node.SelectNodes("Item").Item(ParentIndex);
                }
                else
                {

                    XmlNode parentNode = this.Node.SelectNodes("Item").Item(ParentIndex);

                    item = this.Node.SelectNodes("Item").Item(ParentIndex).SelectNodes("Item").Item(currentIndex);

                }
                if (item == null)
                {
                    MessageInfo.Warning("请选择要删除的节点");
                    return;
                }
                string UserDefined = item.GetValue("UserDefined");
                // A missing or false UserDefined marks a default row that cannot be deleted.
                // Convert.ToBoolean throws on text other than True or False.
                if (string.IsNullOrEmpty(UserDefined) || !Convert.ToBoolean(UserDefined))
                {
                    MessageInfo.Warning("默认节点不可删除！");
                    return;
                }
                if (IsParentNode)
                {
                    MessageInfo.Question(this.Node.SelectNodes("Item").Item(ParentIndex).SelectNodes("Item").Count > 0 ? "将删除您选中的条款及其所有子项条款，是否确认删除？" : "将删除此项，是否确认删除？",
                        () =>
                        {
                            AddChangeToAnswerList(item, "", "", temps[tableControl.table.SelectedIndex - 1].Index, 3);
                            if (this.Node.SelectNodes("Item").Item(ParentIndex).SelectNodes("Item").Count > 0)
                            {
                                // Removes the parent row and its child rows at the same list
                                // index, count + 1 times, because each removal shifts the next row
                                // up.
                                for (int i = 0; i < this.Node.SelectNodes("Item").Item(ParentIndex).SelectNodes("Item").Count + 1; i++)
                                {
                                    temps.RemoveAt(tableControl.table.SelectedIndex - 1);
                                }
                            }
                            else
                            {
                                temps.RemoveAt(tableControl.table.SelectedIndex - 1);
                            }

                            // RemoveAll clears the Item's attributes and children before the Item
                            // itself is detached from the table node.
                            XmlNode parentNode = this.Node.SelectNodes("Item").Item(ParentIndex);
                            parentNode.RemoveAll();

                            foreach (XmlNode node in parentNode.SelectNodes("Item"))
                            {
                                parentNode.RemoveChild(node);
                            }
                            this.Node.RemoveChild(item);
                            new DataModel("签章").SetValue("文件是否已转换", Boolean.FalseString, true);
                        });
                }
                else
                {
                    MessageInfo.Question("将删除此项，是否确认删除？",
                    () =>
                    {
                        AddChangeToAnswerList(item, "", "", temps[tableControl.table.SelectedIndex - 1].Index, 3);
                        XmlNode parentNode = this.Node.SelectNodes("Item").Item(ParentIndex);
                        parentNode.RemoveChild(item);

                        // When the last child is gone, the parent's NeedCalculate cells drop their
                        // Expr, which undoes what AddChildNodeHandler added.
                        if (parentNode.SelectNodes("Item").Count == 0)
                        {
                            foreach (XmlNode node in this.Node.SelectSingleNode("Extension/Controls/Header").ChildNodes)
                            {
                                if (node.Attributes["NeedCalculate"] != null && node.GetValueAsBoolean("NeedCalculate"))
                                {
                                    if (parentNode.SelectSingleNode(node.Name).Attributes["Expr"] != null)
                                    {
                                        (parentNode.SelectSingleNode(node.Name) as XmlElement).RemoveAttribute("Expr");
                                    }
                                }
                            }
                        }

                        RowDataModel obj1 = temps[tableControl.table.SelectedIndex - 1];
                        temps[ParentIndex].Children.Remove(obj1);
                        temps.Remove(obj1);
                        new DataModel("签章").SetValue("文件是否已转换", Boolean.FalseString, true);
                    });

                }

                // Renumbers top-level 序号 as n and child 序号 as n.m; for example, the second child
                // of the third Item becomes 3.2.
                int currentIdex = 0;
                foreach (XmlNode node in this.Node.SelectNodes("Item"))
                {
                    currentIdex++;
                    foreach (XmlElement childNode in node.ChildNodes)
                    {
                        if (childNode.Name == "序号")
                        {
                            childNode.SetAttribute("Value", currentIdex.ToString());
                        }
                    }
                    int subcurrentIdex = 0;
                    foreach (XmlNode subnode in node.SelectNodes("Item"))
                    {
                        subcurrentIdex++;
                        foreach (XmlElement childNode in subnode.ChildNodes)
                        {
                            if (childNode.Name == "序号")
                            {
                                childNode.SetAttribute("Value", currentIdex + "." + subcurrentIdex.ToString());
                            }
                        }
                    }
                }

                //重新加载table的数据
                _items.Clear();
                Items = temps;
                //刷新table
                XTable f1 = (_parent.Target as System.Windows.Controls.UserControl).FindName("table") as XTable;
                (_parent.Target as TableControl).tableControl_Loaded(null, null);
                f1.Create();

                //删除所有子节点后，需要将当前数据更新
                if (this.Node.Attributes["IsChanged"] != null)
                {
                    //存储类型是 节点
                    new DataModel(Node).SetValue("IsChanged", Boolean.TrueString, true);
                }
            }
            /// <summary>
            /// 添加到答疑列表
            /// </summary>
            /// <param name="node"></param>
            /// <param name="oldValue"></param>
            /// <param name="value"></param>
            /// <param name="index"></param>
            /// <param name="Type">0修改 1添加 2子项添加 3删除行</param>
            private void AddChangeToAnswerList(XmlNode node, string oldValue, string value, int index,int Type)
            {
                // Row-level version of the answer list record. The chapter is the table node's 名称
                // or the element name. The entry name is the row's first child element name
                // followed by the index; for example, 序号 with index 3 gives "序号3". Every call
                // appends a new entry, and nothing is merged or removed. Exceptions are only
                // logged.
                try
                {
                    if (!node.Name.Equals("ErrorCount"))
                    {
                        DataModel answerListModel = new DataModel("编制答疑/答疑列表");
                        //答疑列表尚未初始化，不需要记录
                        if (answerListModel == null)
                            return;

                        // Item[count] is the last answer list entry, since XPath positions start
                        // at 1. With no entries, nothing is recorded.
                        int currentAnswerListCount = answerListModel.Node.SelectNodes("Item").Count;
                        if (currentAnswerListCount > 0)
                        {
                            DataModel _DataModel = new DataModel("编制答疑/答疑列表/Item[" + currentAnswerListCount + "]/答疑对比表/修改变更列表");
                            if (_DataModel != null && _DataModel.Node != null)
                            {
                                // 格式转换
                                XmlNode newNode1 = _DataModel.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                                if (newNode1 != null)
                                {
                                    string str = string.Empty;
                                    if (this.Node != null && this.Node.Attributes["名称"] != null)
                                    {
                                        str = this.Node.GetValue("名称");
                                    }
                                    else
                                    {
                                        str = this.Node.Name;
                                    }
                                    string strCommand = string.Empty;
                                    if (Type == 1)
                                    {
                                        strCommand = "AddNode";
                                    }
                                    else if (Type == 2)
                                    {
                                        strCommand = "AddChildNode";
                                    }
                                    else if (Type == 3)
                                    {
                                        strCommand = "DelNode";
                                    }
                                    else 
                                    {
                                        strCommand = "ModifyNode";
                                    }
                                    _DataModel.Node.SelectSingleNode("Item[@Name='" + str + node.ChildNodes[0].Name + strCommand + index + "']");
                                    // Each record is a deep copy of the list's NewRowTemplate row.
                                    XmlNode newNode = newNode1.Clone();
                                    (newNode as XmlElement).SetAttribute("Name", node.ChildNodes[0].Name + index);
                                    (newNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", str);
                                    (newNode.SelectSingleNode("名称") as XmlElement).SetAttribute("Value", (node.ChildNodes[0].Name + ",序号" + index));
                                    (newNode.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
                                    switch (Type)
                                    {
                                        case 0:
                                            (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                            break;
                                        case 1:
                                            (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "新增行");
                                            break;
                                        case 2:
                                            (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "新增子项");
                                            break;
                                        case 3:
                                            (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "删除行");
                                            break;
                                        default:
                                            (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                            break;
                                    }
                                    
                                    _DataModel.Node.AppendChild(newNode);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("AddChangeToAnswerList:", ex);
                }
            }

            //节点inputtype是否显示，是否可编辑
            private void ItemChange(string _item, ref object _value, ref Boolean handler)
            {
                // Runs before every row value read and works on the table node rather than on the
                // row being read. When the table's 参与评审 Value is not true, its 项数 child is made
                // editable with IsCheck false; when it is true, 项数 is locked with IsCheck true.
                if (this.Node != null && this.Node.SelectSingleNode("参与评审") != null)
                {
                    var itemXml1 = this.Node.SelectSingleNode("项数") as XmlElement;
                    var parentXml = this.Node.SelectSingleNode("参与评审").GetValue("Value");
                    if (!parentXml.ToBoolean())
                    {
                        itemXml1.SetAttribute("Editable", "True");
                        itemXml1.SetAttribute("IsCheck", "false");
                    }
                    else
                    {
                        itemXml1.SetAttribute("Editable", "false");
                        itemXml1.SetAttribute("IsCheck", "true");
                    }
                }
            }
        }
	}
}
