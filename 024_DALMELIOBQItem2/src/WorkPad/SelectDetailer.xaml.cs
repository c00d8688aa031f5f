/*
 * Shows rows from a SQLite database as a grid-styled tree, driven by an XML config node, and lets
 * the user edit them. The model reads the column names from "显示字段" and the selectable column from
 * "抽取字段", then builds one GridViewColumn per name from XAML parsed at run time. Update fills Objs
 * from the table named by "表名": once without a filter, or once per navigation item. It then
 * recurses through child "抽取表" nodes to nest rows. Editing a mapped cell writes back to its
 * database row and sets the config's IsChangedPDF flag, which the Unloaded handler checks to
 * decide whether to rebuild a PDF report.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.LiteTreeView;
using DALMELIO.Core.Reports2;
using static DALMELIO.Core.Util.Extensions;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// Interaction logic for SelectDetailer.xaml
    /// </summary>
    public partial class SelectDetailer : UserControl
    {

        public SelectDetailerModel Model { get; set; }

        /// <summary>
        /// config supplies the column, table and report settings, and connect is passed to every
        /// database query. No rows are loaded here; Update must be called to fill the grid.
        /// </summary>
        public SelectDetailer(System.Xml.XmlNode config, string connect, ObservableCollection<SelecterNavItem> realNavs)
        {
            InitializeComponent();
            Model = new SelectDetailerModel(config, connect, realNavs);
            this.DataContext = Model;
            // The header and every row presenter share one column set, built from the model's Columns.
            header.Columns = new GridViewColumnCollection();
            foreach (var column in Model.Columns)
            {
                header.Columns.Add(column);
            }
        }

        public void Update(ObservableCollection<SelecterNavItem> RealNavs)
        {
            Model.Update(RealNavs);
        }

        private void Grid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Rebuilds the PDF only when an edit since the last build has set IsChangedPDF to
            // true.
            if (Model.config.GetValue("IsChangedPDF").ToSafeBoolean(false) == false)
            {
                return;
            }
            {
                var processor = new Core.Reports2.ReportPreProcessor();
                var templateParameters = new List<Core.Reports2.IParameter>();
                // The project name parameter and the data file path come from the "清单抽取" data
                // model, not from config.
                var dataModel = new DataModel("清单抽取");

                var p1 = new Core.Reports2.Parameter();
                p1.Name = "项目名称";
                p1.Value = dataModel.GetValueAsString("项目名称");

                templateParameters.Add(p1);

                // With no "报表" entry there is no report for this view, so nothing is built and the
                // flag stays set.
                string reportxml = Model.config.GetValue("报表");
                if (string.IsNullOrEmpty(reportxml))
                {
                    return;
                }
                // The "报表" path, resolved against WordDir, is both the output file and, with its
                // extension changed to .xml, the template. For example, out\a.pdf gives the
                // template WordDir\out\a.xml and the output WordDir\out\a.pdf.
                reportxml = Path.GetFullPath(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, reportxml));
                var report = Path.ChangeExtension(reportxml, ".xml");

                var dataFile = dataModel.GetValue(@"数据").ToSafeString();
                dataFile = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dataFile);
                

                var process = processor.PreProcess(report, dataFile, templateParameters, "SQLITE");
                var rc = new Core.Reports2.ReportController();

                var destfile = reportxml;

                // An open copy of the output is closed, and the user may retry or skip while it is
                // still in use. It is then deleted, so CreatePDF writes a fresh file.
                if (System.IO.File.Exists(destfile))
                {
                    Core.Util.DocumentHelper.CloseFile(destfile);
                    bool b = true;
                    while (b)
                    {
                        if (Core.Util.DocumentHelper.IsFileInUse(destfile))
                        {
                            Core.Util.DocumentHelper.CloseFile(destfile);
                            if (Core.Util.DocumentHelper.IsFileInUse(destfile)
                                && MessageBox.Show("The file " + destfile + " is in use. Close it and click OK to try again, or Cancel to skip.", "PDF", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                            {
                                // Cancel leaves IsChangedPDF set, so the next unload tries the
                                // build again.
                                return;
                            }
                        }
                        else
                        {
                            System.IO.File.Delete(destfile);
                            b = false;
                        }
                    }
                }

                // The flag is cleared after CreatePDF returns, so later unloads skip the build
                // until another edit sets it. The cast requires config to be an XmlElement.
                rc.CreatePDF(process, destfile);
                (Model.config as XmlElement).SetAttribute("IsChangedPDF", 
               "False"
                 );
            }
        }




        /// <summary>
        /// View model behind the control. It owns the parsed settings, the column set and the
        /// top-level rows, and rows hold only a weak reference back to it.
        /// </summary>
        public class SelectDetailerModel : ViewModel
        {
            ObservableCollection<DetailObject> _objs = new ObservableCollection<DetailObject>();
            /// <summary>
            /// Also written by DetailObject.SetValue and Grid_Unloaded, which toggle its
            /// IsChangedPDF attribute.
            /// </summary>
            public XmlNode config;
            string connect;

            public ObservableCollection<SelecterNavItem> RealNavs { get; set; }

            UserControl content;
            public UserControl Content { get { return content; } set { SetProperty(ref content, value, nameof(Content)); } }
            public ObservableCollection<DetailObject> Objs
            {
                get { return _objs; }
                set
                {
                    SetProperty(ref _objs, value, nameof(Objs));
                }
            }
            /// <summary>
            /// Column names in display order. Each one becomes a header and a binding path, and its
            /// index pairs it with the field of the same index in "数据字段".
            /// </summary>
            public string[] ShowColumns;

            public SelectDetailerModel(System.Xml.XmlNode config, string connect, ObservableCollection<SelecterNavItem> realNavs)
            {
                this.config = config;
                this.connect = connect;
                RealNavs = realNavs;
                // ShowColumns and SelectField must be set before InitColumns, which reads both.
                ShowColumns = config.GetValue("显示字段").Split(';');
                SelectField = config.GetValue("抽取字段");
                InitColumns();
            }

            /// <summary>
            /// Recomputed on every read: it opens a new connection, loads the "汇总表" data source and
            /// returns its "汇总显示" value. DetailObject.SetValue raises change notification for it
            /// after each write-back.
            /// </summary>
            public string TotalText
            {
                get
                {
                    DBConnHelper db = new DBConnHelper(connect, new List<IParameter>(), "SQLITE");
                    string a = config.GetValue("汇总表");
                    string ty = config.GetValue("汇总显示");
                    var dt = db.CreateDataSource(a);
                    string s = dt.GetValue(ty);
                    return s;
                }
            }

            public ObservableCollection<System.Windows.Controls.GridViewColumn> columns = new ObservableCollection<System.Windows.Controls.GridViewColumn>();
            public ObservableCollection<System.Windows.Controls.GridViewColumn> Columns
            {
                get
                {
                    return columns;
                }
                set
                {
                    SetProperty(ref columns, value, nameof(Columns));
                }
            }

            /// <summary>
            /// With "需要过滤" false, the table is read once with no parent data source. Otherwise it
            /// is read once per navigation item passed in, using that item's DataSource whatever
            /// its IsChecked state, and the results are appended in collection order.
            /// </summary>
            public void Update(ObservableCollection<SelecterNavItem> RealNavs)
            {
                this.Objs.Clear();

                if (config.GetValue("需要过滤").ToSafeBoolean(false) == false)
                {
                    Update(this.config, null, null);
                }
                else
                    foreach (var item in RealNavs)
                    {
                        Update(this.config, item.DataSource, null);
                    }
            }

            /// <summary>
            /// One grid row. values holds what the cells show, and Displays maps a column name to
            /// the database field that edits write back to. Nested rows sit in Items, which the
            /// tree reads through Children.
            /// </summary>
            public class DetailObject : ViewModel, IHaveChildren
            {
                /// <summary>
                /// A weak back-reference to the owning model, so rows do not keep it alive. Edits
                /// notify the model only while it still exists.
                /// </summary>
                WeakReference Detail;
                IDataSource Row;
                public Dictionary<string, object> values = new Dictionary<string, object>();
                public Dictionary<string, string> Displays = new Dictionary<string, string>();
                System.Xml.XmlNode config;
                bool canSelected;
                public bool CanSelected
                {
                    get
                    {
                        return canSelected;
                    }
                    set
                    {
                        SetProperty(ref canSelected, value, nameof(CanSelected));
                    }
                }
                bool isExpanded = true;
                public bool IsExpanded
                {
                    get
                    {
                        return isExpanded;
                    }
                    set
                    {
                        SetProperty(ref isExpanded, value, nameof(IsExpanded));
                    }
                }
                public DetailObject Parent
                {
                    get;
                    set;
                }

                /// <summary>
                /// A non-null parent gets this row added to its Items at once. Top-level rows, with
                /// a null parent, are added to Objs by the caller.
                /// </summary>
                public DetailObject(XmlNode config, IDataSource row, DetailObject parent, WeakReference Detail)
                {
                    this.Row = row;
                    if (parent != null)
                    {
                        Parent = parent;
                        parent.Items.Add(this);
                    }
                    this.Detail = Detail;
                    this.config = config;
                }
                /// <summary>
                /// A column without a mapped field reads as an empty string instead of failing.
                /// </summary>
                public override object GetValue(string item)
                {
                    if (values.ContainsKey(item))
                    {
                        return values[item];
                    }
                    else
                    {
                        return string.Empty;
                    }
                }

                /// <summary>
                /// Only columns listed in Displays are written to the row, as a string under their
                /// mapped field name. The model is then told to refresh TotalText and is marked for
                /// a PDF rebuild. The local value is stored in every case, including for unmapped
                /// names.
                /// </summary>
                public override void SetValue(string item, object value)
                {
                    if (Displays.ContainsKey(item))
                    {
                        Row.SetValue(Displays[item], value.ToSafeString());
                        if (Detail.IsAlive == true)
                        {
                            (Detail.Target as SelectDetailerModel).OnPropertyChanged(nameof(SelectDetailerModel.TotalText));
                            ((Detail.Target as SelectDetailerModel).config as XmlElement).SetAttribute("IsChangedPDF", "True");
                        }
                    }
                    values[item] = value;
                }

                ObservableCollection<DetailObject> items = new ObservableCollection<DetailObject>();

                public ObservableCollection<DetailObject> Items
                {
                    get
                    {
                        return items;
                    }
                    set
                    {
                        SetProperty(ref items, value, nameof(Items));
                    }
                }
                #region IHaveChildren Members
                public System.Collections.IEnumerable Children
                {
                    get { return Items; }
                }
                #endregion
            }

            public string SelectField { get; set; }

            /// <summary>
            /// Builds one column per ShowColumns entry, each from a DataTemplate written as XML and
            /// loaded with XamlReader. Plain columns show wrapping text 100 units wide, bound to
            /// the column name.
            /// </summary>
            void InitColumns()
            {
                var selectEnum = config.GetValue("抽取字段枚举");
                for (int i = 0; i < ShowColumns.Length; i++)
                {
                    GridViewColumn column = new GridViewColumn();
                    XNamespace presentation = XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                    XNamespace core = XNamespace.Get("clr-namespace:DALMELIO.Core.Controls;assembly=DALMELIO.Core");
                    XNamespace self = XNamespace.Get("clr-namespace:DALMELIO.BQItem2.WorkPad;assembly=DALMELIO.BQItem2");
                    XNamespace x = XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml");
                    var xElement =
                        new XElement(presentation + "DataTemplate",
                            new XAttribute("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
                            new XElement(presentation + "TextBlock",
                                new XAttribute("TextWrapping", "Wrap"),
                                new XAttribute("Width", "100"),

                                new XAttribute("Text", "{Binding Path=" + ShowColumns[i] + "}")
                            )


                        );
                    // The SelectField column gets a CheckBox instead. Its IsChecked goes through
                    // SelectCheckConverter, declared in the template's own resources, with
                    // "抽取字段枚举" as the parameter. Its visibility follows CanSelected through
                    // BooleanToVisibilityConverter, which is not declared in the template, so
                    // StaticResource has to find it in resources outside the template.
                    if (ShowColumns[i].Equals(SelectField))
                    {
                        xElement =
                            new XElement(presentation + "DataTemplate",
                            new XAttribute("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
                                new XAttribute(XNamespace.Xmlns + "x", "http://schemas.microsoft.com/winfx/2006/xaml"),
                                new XElement(presentation + "DataTemplate.Resources", new XElement(self + "SelectCheckConverter", new XAttribute(x + "Key", @"SelectCheckConverter"))),

                                new XElement(presentation + "CheckBox",
                                new XAttribute("Visibility", "{ Binding Path = CanSelected, Converter = { StaticResource BooleanToVisibilityConverter } }"),
                                    new XAttribute("IsChecked", "{Binding Path=" + ShowColumns[i] + @", Converter={StaticResource SelectCheckConverter}, ConverterParameter=""" + selectEnum + "\"}")
                                )


                            );
                    }


                    var tpl = XamlReader.Load(xElement.CreateReader()) as DataTemplate;

                    column.CellTemplate = tpl;
                    column.Header = ShowColumns[i];
                    columns.Add(column);
                }

            }

            /// <summary>
            /// Loads the rows of the node's "表名" table, passing p, the enclosing row's data source
            /// (null at the top level). For every row it repeats this for each child "抽取表" node, so
            /// the depth of the tree follows the XML nesting.
            /// </summary>
            void Update(System.Xml.XmlNode node, IDataSource p, DetailObject parent)
            {
                var list_table = node.GetValue("表名");
                DBConnHelper db = new DBConnHelper(connect, new List<IParameter>(), "SQLITE");

                var dt = db.CreateListDataSource(list_table, p);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Count; i++)
                    {
                        var fields = node.GetValue("数据字段").Split(';');
                        DetailObject detail = new DetailObject(node, dt[i], parent, new WeakReference(this));
                        // Column j takes the value of field j through a "{$field}" expression. For
                        // example, columns A;B;C with fields x;y map A to x and B to y. C then
                        // gets no value and no write-back, and it reads as an empty string.
                        for (int j = 0; j < ShowColumns.Length; j++)
                        {
                            if (j < fields.Length)
                            {
                                detail.values[ShowColumns[j]] = dt[i].GetValue("{$" + fields[j] + "}");
                                detail.Displays[ShowColumns[j]] = fields[j];
                                // A row shows its checkbox only if the select column is mapped to
                                // a field at this level.
                                if (ShowColumns[j].Equals(SelectField))
                                {
                                    detail.CanSelected = true;
                                }
                            }
                        }
                        // Nested rows are already in their parent's Items through the constructor,
                        // so only top-level rows are added here.
                        if (parent == null)
                        {
                            this.Objs.Add(detail);
                        }

                        // Each child node is read with the current row as its data source, and its
                        // rows become children of this row.
                        var xml_lists = node.SelectNodes("抽取表");
                        foreach (System.Xml.XmlNode n in xml_lists)
                        {
                            Update(n, dt[i], detail);
                        }
                    }
                }
            }
        }

    }
}
