/*
 * A user control renders the Item children of an XML node as an editable table whose columns come
 * from a Header definition. The nested Model builds the column set once at construction, taking
 * cell templates from the control's resources through a weak reference. It fills Items on first
 * read, seeding the node from Default items when it has none. Each row is an ItemDataModel that
 * derives its row number from its position in the parent's Items and checks writes to numeric
 * fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;


using DALMELIO.Core.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using System.Xml;
using DALMELIO.Core.Util;

namespace DALMELIO.AnswerFile.WorkPad
{
    /// <summary>
    /// TableView.xaml 的交互逻辑
    /// </summary>
    public partial class TableView : UserControl
    {
        Model model;
        public TableView(string path)
        {
            InitializeComponent();
            // The model holds the control only through a weak reference, used to look up cell
            // templates.
            model = new Model(new WeakReference(this), path);
            this.DataContext = model;
        }

        private void TextBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tableControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// View model for the table: Columns describes headers and bindings, and Items wraps each
        /// Item element as a row.
        /// </summary>
        private class Model : DataModel
        {
            public Model(WeakReference parent, string path)
                : base(path)
            {
                _parent = parent;
                // InitColumns reads _parent to find templates, so it runs only after _parent is
                // assigned.
                InitColumns();
            }
            WeakReference _parent;
            ColumnCollection _columns = new ColumnCollection();
            public ColumnCollection Columns
            {
                get { return _columns; }
                set { SetProperty(ref _columns, value); }
            }

            ObservableCollection<ItemDataModel> _items = new ObservableCollection<ItemDataModel>();
            public ObservableCollection<ItemDataModel> Items
            {
                get
                {
                    // Once filled, the list is returned as is, so later changes to the node's Item
                    // children are not picked up by this getter.
                    if (_items.Count > 0)
                    {
                        return _items;
                    }
                    //通过对象模板初始化数据
                    if (_node.SelectNodes("Item").Count == 0)
                    {
                        // Only a node without any Item gets the Default items, cloned so the
                        // template nodes stay in place; a node with at least one Item is never
                        // seeded.
                        var list = _node.GetExtensionNode("Controls").SelectNodes("Default/Item");
                        foreach (XmlElement modelitem in list)
                        {
                            _node.AppendChild(modelitem.Clone());
                        }
                    }
                    // Rows wrap the Item elements in document order, seeded ones included; with no
                    // Item and no Default the list stays empty and the next read repeats the
                    // check.
                    foreach (var item in _node.SelectNodes("Item"))
                    {
                        var itemdata = new ItemDataModel((XmlNode)item, new WeakReference(this));
                        _items.Add(itemdata);
                    }
                    return _items;
                }
                set { SetProperty(ref _items, value); }
            }

            /// <summary>
            /// Each Header child becomes one column named and bound by its element name, e.g. a
            /// child named 名称 binds two-way to the row's 名称 member; without a Controls extension or
            /// Header, an empty column set is still assigned.
            /// </summary>
            private void InitColumns()
            {
                ColumnCollection _newcolumns = new ColumnCollection();
                if (_node.GetExtensionNode("Controls") != null)
                {
                    var headnode = _node.GetExtensionNode("Controls").SelectSingleNode("Header");
                    if (headnode != null)
                    {
                        ///增加序号列
                        if ((headnode.Attributes["IsShowRowNO"] == null) || ((headnode.Attributes["IsShowRowNO"] != null) && headnode.GetValueAsBoolean("IsShowRowNO")))
                        {
                            // The row-number column appears unless IsShowRowNO is present and
                            // false, and it binds one-way to Index.
                            XTableColumn newcol = new XTableColumn();
                            (newcol as XTableColumn).ContentTemplate = (_parent.Target as UserControl).FindResource("TextBlockColTemplate") as DataTemplate;
                            newcol.Header = "序号";
                            newcol.Binding = new Binding("Index");
                            newcol.Binding.Mode = BindingMode.OneWay;
                            newcol.Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            newcol.Binding.NotifyOnValidationError = true;
                            newcol.Binding.ValidatesOnDataErrors = true;
                            _newcolumns.Add(newcol);
                        }
                        foreach (XmlNode col in headnode.ChildNodes)
                        {
                            XTableColumn newcol = new XTableColumn();
                            (newcol as XTableColumn).ContentTemplate = (_parent.Target as UserControl).FindResource("TextBoxColTemplate") as DataTemplate;
                            // A Type attribute selects the resource named Type plus "ColTemplate",
                            // e.g. Type="Date" looks up DateColTemplate; without it the column
                            // keeps TextBoxColTemplate.
                            if (!string.IsNullOrEmpty(col.GetValue("Type")))
                            {
                                string type = col.GetValue("Type");
                                (newcol as XTableColumn).ContentTemplate = (_parent.Target as UserControl).FindResource(type + "ColTemplate") as DataTemplate;
                            }
                            newcol.Header = col.Name;
                            newcol.Binding = new Binding(col.Name);
                            newcol.Binding.Mode = BindingMode.TwoWay;
                            newcol.Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            newcol.Binding.NotifyOnValidationError = true;
                            newcol.Binding.ValidatesOnDataErrors = true;
                            newcol.IsTransitive = false;
                            if (!string.IsNullOrEmpty(col.GetValue("Group")))
                            {
                                newcol.IsGrouped = Convert.ToBoolean(col.GetValue("Group"));
                            }
                            if (!string.IsNullOrEmpty(col.GetValue("Width")))
                            {
                                // Width is a star weight, so Width="2" gets twice the share of a
                                // column with Width="1".
                                newcol.Width = new GridLength(Convert.ToDouble(col.GetValue("Width")), GridUnitType.Star);
                            }
                            _newcolumns.Add(newcol);
                        }
                    }
                }
                // Assigned through the Columns setter, which goes through SetProperty.
                Columns = _newcolumns;
            }

            public class ItemDataModel : DataModel
            {
                WeakReference _parent;
                /// <summary>
                /// Position is looked up on each read, e.g. the third row returns 3; reading the
                /// parent's Items fills that list if it is still empty.
                /// </summary>
                public int Index
                {
                    get
                    {
                        var model = _parent.Target as Model;
                        return model.Items.IndexOf(this) + 1;
                    }
                }
                public ItemDataModel(XmlNode node, WeakReference parent)
                    : base(node)
                {
                    this._parent = parent;
                    // A value read back as this exact operator error string is replaced by 0.
                    this.AfterGetValue += (string item, ref object value, ref bool handler) =>
                    {
                        if (value.ToSafeString().Equals("Unknown Operator: \"*\""))
                        {
                            value = 0;
                        }
                    };
                }
                /// <summary>
                /// Writes to a child marked DataType="Number" are checked first: "12.5" passes to
                /// the base setter, while "abc" stores -1 and still reports success. Members with
                /// no matching child, or with another data type, go straight to the base.
                /// </summary>
                public override bool TrySetMember(SetMemberBinder binder, object value)
                {
                    var child = this.Node.SelectSingleNode(binder.Name);

                    if (child != null)
                    {
                        if (child.GetValue("DataType") == "Number")
                        {
                            double res = 0;
                            if (double.TryParse(value.ToSafeString(), out res))
                            {
                            }
                            else
                            {
                                this.SetValue(binder.Name, -1, true);
                                return true;
                            }
                        }
                        return base.TrySetMember(binder, value);
                    }
                    else
                    {
                        return base.TrySetMember(binder, value);
                    }
                }
            }
        }
    }
}
