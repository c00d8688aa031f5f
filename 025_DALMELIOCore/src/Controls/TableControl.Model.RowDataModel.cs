/*
 * Models one table row as a dynamic object over an Item element. Each member read hands out a new
 * CellDataModel for the named child, so column bindings reach cell objects rather than raw values.
 * Rows hold a weak reference to the table Model, which owns the flat Items list, and they link
 * into a parent/child tree through FatherNode and Children. Direct writes make Number columns
 * numeric and raise the table's IsChanged. Both ValidatedContent overloads check Validated/Content
 * rules on a container node and set the rule flags, the row and table error text, and the
 * container's ErrorCount.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DALMELIO.Core.ViewModels;
using System.Dynamic;
using Wmhelp.XPath2;
using System.Xml;
using System.Collections.Specialized;
using DALMELIO.Core.Util;
using DALMELIO.Core.Controls;

namespace DALMELIO.Core.Controls
{
    public partial class TableControl
    {
        public partial class Model
        {
            //描述 行数据对象
            public class RowDataModel : DataModel, IItemObject
            {
                /// <summary>
                /// Holds the last cell handed out by TryGetMember and is replaced on every member
                /// read.
                /// </summary>
                public CellDataModel CurrentCell;
                /// <summary>
                /// Any change to this collection raises HasChildren, through the handler attached
                /// in the constructor.
                /// </summary>
                ObservableCollection<RowDataModel> _children = new ObservableCollection<RowDataModel>();
                /// <summary>
                /// Public so that CellDataModel can reach the table through its row.
                /// </summary>
                public WeakReference _parent;
                /// <summary>
                /// Gives a 1-based number among visible rows: earlier rows whose Visible is set and
                /// false are not counted. For example, with rows 0–3 and row 1 hidden, row 3 gets 3
                /// − 1 + 1 = 3. A row missing from Items gets −1 + 1 = 0. Each table.Items read
                /// runs InitItems, which returns at once when rows are loaded and IsReload is not
                /// set.
                /// </summary>
                public int Index
                {
                    get
                    {
                        Model table = this._parent.Target as Model;
                        int includeCount = 0;
                        for (int i = 0; i < table.Items.IndexOf(this); i++)
                        {
                            if (!string.IsNullOrEmpty(table.Items[i].GetValueAsString("Visible", null)) && !table.Items[i].GetValueAsBoolean("Visible", null))
                            {
                                includeCount++;
                            }
                        }

                        return table.Items.IndexOf(this) - includeCount + 1;
                    }
                }
                /// <summary>
                /// The row keeps only a weak link to its table, which the table passes in as a new
                /// WeakReference to itself.
                /// </summary>
                public RowDataModel(XmlNode node, WeakReference parent)
                    : base(node)
                {                    
                    _parent = parent;
                    // A read whose text is exactly Unknown Operator: "*" yields 0 instead, so that
                    // message never reaches the cell.
                    this.AfterGetValue += delegate(string item, ref object value, ref bool handler)
                    {
                        if (value.ToSafeString().Equals("Unknown Operator: \"*\""))
                        {
                            value = 0;
                        }
                    };
                    // Keeps HasChildren in step with adds and removals on the child list.
                    this._children.CollectionChanged += _childres_CollectionChanged;
                }
                void _childres_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
                {
                    this.OnPropertyChanged("HasChildren");
                }
                private RowDataModel _fatherNode;
                public RowDataModel FatherNode
                {
                    get { return _fatherNode; }
                    set { this.SetProperty(ref _fatherNode, value, "FatherNode"); }
                }
                public ObservableCollection<RowDataModel> Children
                {
                    get { return _children; }
                    set { this.SetProperty(ref _children, value, "Childres"); }
                }
                public bool HasChildren
                {
                    get { return _children.Count > 0; }
                }
                private string errorText;

                /// <summary>
                /// Setting the text also pushes it to the table Model, as the cell's ErrorText
                /// does.
                /// </summary>
                public string ErrorText
                {
                    get
                    {
                        return errorText;
                    }
                    set
                    {
                        (this._parent.Target as Model).ErrorText = value;
                        errorText = value;
                    }
                }

                /// <summary>
                /// Each read builds a new cell for XPath/&lt;name&gt;, whether or not that path
                /// exists. Because it returns true, reading any member name succeeds.
                /// </summary>
                public override bool TryGetMember(GetMemberBinder binder, out object result)
                {
                    CellDataModel refObj = new CellDataModel(new WeakReference(this), XPath + "/" + binder.Name);
                    result = refObj;
                    CurrentCell = result as CellDataModel;

                    return true;
                }
                /// <summary>
                /// Direct writes on the row make Number columns numeric. Input that does not parse
                /// as a double is stored as -1, while a cell write stores an empty string in the
                /// same case.
                /// </summary>
                public override bool TrySetMember(SetMemberBinder binder, object value)
                {
                    bool bsetsuccess;
                    var node = Node.SelectSingleNode(binder.Name);
                    if (node != null)
                    {
                        //如果Item的内核DataType为Number
                        if (node.GetValue("DataType") == "Number")
                        {
                            //检查是否为数字类型，如果不是数字类型而是字符串则值设置为-1
                            double num = 0;
                            if(double.TryParse(value.ToSafeString(),out num))
                            {
                                bsetsuccess = base.TrySetMember(binder, value);
                            }
                            else
                            {
                                SetValue(binder.Name, -1, true);
                                bsetsuccess = true;
                            }
                        
                        }
                        else
                        {
                            bsetsuccess = base.TrySetMember(binder, value);
                        }
                    }
                    else
                    {
                        bsetsuccess = base.TrySetMember(binder, value);
                    }
                    // The table's IsChanged is raised only when its node already carries that
                    // attribute.
                    if (_parent != null && _parent.Target != null)
                    {
                        if (_parent.Target is DataModel)
                        {
                            var model = _parent.Target as DataModel;
                            if (model.Node != null && (model.Node as XmlElement).HasAttribute("IsChanged"))
                            {
                                model.SetValue("IsChanged", Boolean.TrueString, true);
                            }

                        }
                    }
                    return bsetsuccess;
                }
                /// <summary>
                /// Rows report no error of their own; errors come from cells.
                /// </summary>
                public override string this[string columnName]
                {
                    get
                    {
                        return string.Empty;
                    }
                }

                /// <summary>
                /// Checks each Validated/Content rule on BaseItemNode's parent. A rule with
                /// IsEnableCount &gt; 0 is switched on, otherwise off, and a disabled rule passes
                /// and clears ErrorText. For an enabled rule, Calucate computes Value from the
                /// container. A result that is not a number skips the rule. valdited is reset for
                /// each rule, so the ErrorCount step after the loop follows the last rule checked.
                /// </summary>
                public void ValidatedContent(XmlNode BaseItemNode)
                {
                    if (this.Node == null)
                        return;
                    XmlNode TestNode = BaseItemNode;
                    if (TestNode != null)
                    {
                        if (TestNode.ParentNode != null)
                        {
                            if (TestNode != null)
                            {
                                // The rules live on the container node, not on BaseItemNode
                                // itself.
                                TestNode = TestNode.ParentNode;
                                bool valdited = true;
                                foreach (XmlElement node in TestNode.SelectNodes("Validated/Content"))
                                {
                                    if (node != null)
                                    {
                                        valdited = true;
                                        if (node.HasAttribute("IsEnableCount"))
                                        {
                                            if ((new DataModel(node).GetValueAsInt("IsEnableCount")) > 0)
                                            {
                                                new DataModel(node).SetValue("IsEnable", Boolean.TrueString, true);
                                            }
                                            else
                                            {
                                                new DataModel(node).SetValue("IsEnable", Boolean.FalseString, true);
                                            }
                                        }
                                        if (node.HasAttribute("IsEnable") && !node.GetAttribute("IsEnable").ToBoolean())
                                        {
                                            node.SetAttribute("Validated", Boolean.TrueString);
                                            this.ErrorText = "";
                                            continue;
                                        }


                                        // The computed text is parsed with double.TryParse; a
                                        // non-numeric result skips the bound checks for this rule.
                                        var Nodevalue = Calucate(TestNode, node.GetAttribute("Value"));

                                        double value;
                                        if (double.TryParse(Nodevalue, out value))
                                        {
                                            // Both bounds start at the computed value, so a
                                            // missing bound can never fail. For example, a rule
                                            // with only Maximum=100 passes 80 and fails 120.
                                            var max = value;
                                            var min = value;
                                            // The minimum is taken in this order: the Value of the
                                            // node at MinimumPath, then Minimum_Expr, then a
                                            // literal Minimum parsed with double.Parse. For iif
                                            // expressions, %GUID% in the evaluated Minimum becomes
                                            // GUID='<container GUID>'.
                                            if (!string.IsNullOrEmpty(node.GetAttribute("Minimum")) || !string.IsNullOrEmpty(node.GetAttribute("Minimum_Expr")))
                                            {
                                                if (node.Attributes["MinimumPath"] != null)
                                                {
                                                    var pathValue = new DataModel(node.GetAttribute("MinimumPath").ToString()).GetValue("Value").ToString();
                                                    min = Convert.ToDouble(new DataModel(node.GetAttribute("MinimumPath").ToString()).GetValue("Value"));
                                                }
                                                else if (node.HasAttribute("Minimum_Expr"))
                                                {
                                                    string maxValueStr = node.GetAttribute("Minimum_Expr");
                                                    if (maxValueStr.StartsWith("iif"))
                                                    {
                                                        maxValueStr = new DataModel(node).GetValueAsString("Minimum");
                                                        if (maxValueStr.Contains("%GUID%"))
                                                        {
                                                            string curGUID = TestNode.GetValue("GUID");
                                                            maxValueStr = maxValueStr.Replace("%GUID%", "GUID='" + curGUID + "'");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        maxValueStr = new DataModel(node).GetValueAsString("Minimum");//运算的结果的字符串                                                        
                                                    }
                                                    double tmpMinValue = 0;
                                                    // A Minimum that is not numeric is read as
                                                    // "xpath#attribute" relative to the rule node. For
                                                    // example, "../Limit#Value" reads Limit's Value.
                                                    // Without '#', or without a node at that path, min
                                                    // keeps its default.
                                                    if (!double.TryParse(maxValueStr, out tmpMinValue))
                                                    {
                                                        string xpath = maxValueStr.Split(new char[] { '#' })[0];
                                                        if (maxValueStr.Contains("#") && node.SelectSingleNode(xpath) != null)
                                                        {
                                                            min = node.SelectSingleNode(xpath).GetValueAsDouble(maxValueStr.Split(new char[] { '#' })[1]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        min = tmpMinValue;
                                                    }
                                                }
                                                else
                                                {
                                                    min = double.Parse(node.GetAttribute("Minimum"));
                                                }
                                            }
                                            // The maximum follows the same steps as the minimum,
                                            // except that there is no path option.
                                            if (!string.IsNullOrEmpty(node.GetAttribute("Maximum")) || !string.IsNullOrEmpty(node.GetAttribute("Maximum_Expr")))
                                            {
                                                if (node.HasAttribute("Maximum_Expr"))
                                                {
                                                    string maxValueStr = node.GetAttribute("Maximum_Expr");
                                                    if (maxValueStr.StartsWith("iif"))
                                                    {
                                                        maxValueStr = new DataModel(node).GetValueAsString("Maximum");
                                                        if (maxValueStr.Contains("%GUID%"))
                                                        {
                                                            string curGUID = TestNode.GetValue("GUID");
                                                            maxValueStr = maxValueStr.Replace("%GUID%", "GUID='" + curGUID + "'");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        maxValueStr = new DataModel(node).GetValueAsString("Maximum");
                                                    }
                                                    double tmpMaxValue = 0;
                                                    if (!double.TryParse(maxValueStr, out tmpMaxValue))
                                                    {
                                                        string xpath = maxValueStr.Split(new char[] { '#' })[0];
                                                        if (maxValueStr.Contains("#") && node.SelectSingleNode(xpath) != null)
                                                        {
                                                            max = node.SelectSingleNode(xpath).GetValueAsDouble(maxValueStr.Split(new char[] { '#' })[1]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        max = tmpMaxValue;
                                                    }
                                                }
                                                else
                                                {
                                                    max = double.Parse(node.GetAttribute("Maximum"));
                                                }
                                            }
                                            // The rule fails when the value lies outside [min,
                                            // max]. In ErrorMsg, #CurrentValue# is replaced by the
                                            // computed value and #Value# by the maximum. For
                                            // example, value 120 with Maximum 100 and "must not
                                            // exceed #Value#" gives "must not exceed 100".
                                            if (value > max || value < min)
                                            {
                                                string errorMsg = new DataModel(node).GetValueAsString("ErrorMsg");
                                                if (errorMsg.Contains("#CurrentValue#") || errorMsg.Contains("#Value#"))
                                                {
                                                    //当前值
                                                    if (errorMsg.Contains("#CurrentValue#"))
                                                    {
                                                        this.ErrorText = errorMsg.Replace("#CurrentValue#", value.ToSafeString());
                                                    }
                                                    //条件值
                                                    if (errorMsg.Contains("#Value#"))
                                                    {
                                                        this.ErrorText = errorMsg.Replace("#Value#", max.ToSafeString());
                                                    }
                                                }
                                                else
                                                {
                                                    this.ErrorText = errorMsg;
                                                }
                                                node.SetAttribute("Validated", Boolean.FalseString);
                                                valdited = false;

                                            }
                                            else
                                            {
                                                // A passing rule clears ErrorText only when an XPath
                                                // 2 count finds no Content on the container still
                                                // flagged Validated=False. That count includes flags
                                                // set by earlier calls.
                                                node.SetAttribute("Validated", "True");
                                                var count1 = TestNode.XPath2Evaluate("count(Validated/Content[@Validated='False'])");
                                                if (Nodevalue != null && Convert.ToInt32(count1) == 0)
                                                {
                                                    this.ErrorText = "";
                                                }
                                            }
                                        }
                                    }
                                }
                                // Writes "0" when the last rule checked passed; otherwise the
                                // current ErrorCount is read and written back through SetValue.
                                DataModel tes = new DataModel(TestNode);

                                if (valdited)
                                    tes.SetValue("ErrorCount", "0", true);
                                else
                                {
                                    var ErrorCount = tes.GetValueAsInt("ErrorCount");

                                    tes.SetValue("ErrorCount", ErrorCount, true);
                                }

                            }


                        }
                    }
                }
                /// <summary>
                /// Checks the rules on the row's own container, the table node, in the same way as
                /// the other overload, with three differences. Only the first Content of each
                /// Validated element is used. valdited starts false, so a container with no rules
                /// is not zeroed. A non-numeric computed value counts as 0 instead of skipping the
                /// rule.
                /// </summary>
                public void ValidatedContent()
                {
                    if (this.Node == null)
                        return;

                    XmlNode TestNode = this.Node;
                    if (TestNode != null)
                    {
                        if (TestNode.ParentNode != null)
                        {
                            if (TestNode != null)
                            {
                                TestNode = TestNode.ParentNode;
                                foreach (XmlNode subnode in TestNode.SelectNodes("Item"))
                                {
                                    var visible = new DataModel(subnode).GetValue("Visible");
                                }

                                bool valdited = false;
                                foreach (XmlNode checkNode in TestNode.SelectNodes("Validated"))
                                {
                                    // Only the first Content under each Validated is checked here.
                                    XmlElement node = (XmlElement)checkNode.SelectSingleNode("Content");
                                    if (node != null)
                                    {
                                        valdited = true;
                                        if (node.HasAttribute("IsEnableCount"))
                                        {
                                            if ((new DataModel(node).GetValueAsInt("IsEnableCount")) > 0)
                                            {
                                                new DataModel(node).SetValue("IsEnable", Boolean.TrueString, true);
                                            }
                                            else
                                            {
                                                new DataModel(node).SetValue("IsEnable", Boolean.FalseString, true);
                                            }
                                        }
                                        if (node.HasAttribute("IsEnable") && !node.GetAttribute("IsEnable").ToBoolean())
                                        {
                                            node.SetAttribute("Validated", Boolean.TrueString);
                                            this.ErrorText = "";
                                            continue;
                                        }
                                        var Nodevalue = Calucate(TestNode, node.GetAttribute("Value"));
                                        double value;
                                        // When parsing fails, value is 0, so min and max default
                                        // to 0 and a bound rule still applies to that 0.
                                        double.TryParse(Nodevalue, out value);
                                        var max = value;
                                        var min = value;
                                        if (!string.IsNullOrEmpty(node.GetAttribute("Minimum")) || !string.IsNullOrEmpty(node.GetAttribute("Minimum_Expr")))
                                        {
                                            if (node.Attributes["MinimumPath"] != null)
                                            {
                                                var pathValue = new DataModel(node.GetAttribute("MinimumPath").ToString()).GetValue("Value").ToString();
                                                min = Convert.ToDouble(new DataModel(node.GetAttribute("MinimumPath").ToString()).GetValue("Value"));
                                            }
                                            else if (node.HasAttribute("Minimum_Expr"))
                                            {
                                                string maxValueStr = node.GetAttribute("Minimum_Expr");
                                                if (maxValueStr.StartsWith("iif"))
                                                {
                                                    maxValueStr = new DataModel(node).GetValueAsString("Minimum");
                                                    if (maxValueStr.Contains("%GUID%"))
                                                    {
                                                        string curGUID = TestNode.GetValue("GUID");
                                                        maxValueStr = maxValueStr.Replace("%GUID%", "GUID='" + curGUID + "'");
                                                    }
                                                }
                                                else
                                                {
                                                    maxValueStr = new DataModel(node).GetValueAsString("Minimum");//运算的结果的字符串                                                        
                                                }
                                                double tmpMinValue = 0;
                                                if (!double.TryParse(maxValueStr, out tmpMinValue))
                                                {
                                                    string[] tmpPath = maxValueStr.Split(new char[] { '#' });
                                                    // As in the overload above, this checks that a '#'
                                                    // part exists before indexing it.
                                                    if (tmpPath.Length>1 && node.SelectSingleNode(tmpPath[0]) != null)
                                                    {
                                                        min = node.SelectSingleNode(tmpPath[0]).GetValueAsDouble(tmpPath[1]);
                                                    }
                                                }
                                                else
                                                {
                                                    min = tmpMinValue;
                                                }
                                            }
                                            else
                                            {
                                                min = double.Parse(node.GetAttribute("Minimum"));
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(node.GetAttribute("Maximum")) || !string.IsNullOrEmpty(node.GetAttribute("Maximum_Expr")))
                                        {
                                            if (node.HasAttribute("Maximum_Expr"))
                                            {
                                                string maxValueStr = node.GetAttribute("Maximum_Expr");
                                                if (maxValueStr.StartsWith("iif"))
                                                {
                                                    maxValueStr = new DataModel(node).GetValueAsString("Maximum");
                                                    if (maxValueStr.Contains("%GUID%"))
                                                    {
                                                        string curGUID = TestNode.GetValue("GUID");
                                                        maxValueStr = maxValueStr.Replace("%GUID%", "GUID='" + curGUID + "'");
                                                    }
                                                }
                                                else
                                                {
                                                    maxValueStr = new DataModel(node).GetValueAsString("Maximum");
                                                }
                                                double tmpMaxValue = 0;
                                                if (!double.TryParse(maxValueStr, out tmpMaxValue))
                                                {
                                                    string[] tmpPath = maxValueStr.Split(new char[] { '#' });
                                                    if (tmpPath.Length > 1 && node.SelectSingleNode(tmpPath[0]) != null)
                                                    {
                                                        max = node.SelectSingleNode(tmpPath[0]).GetValueAsDouble(tmpPath[1]);
                                                    }
                                                }
                                                else
                                                {
                                                    max = tmpMaxValue;
                                                }
                                            }
                                            else
                                            {
                                                max = double.Parse(node.GetAttribute("Maximum"));
                                            }
                                        }
                                        if (value > max || value < min)
                                        {
                                            string errorMsg = new DataModel(node).GetValueAsString("ErrorMsg");
                                            if (errorMsg.Contains("#CurrentValue#") || errorMsg.Contains("#Value#"))
                                            {
                                                //当前值
                                                if (errorMsg.Contains("#CurrentValue#"))
                                                {
                                                    this.ErrorText = errorMsg.Replace("#CurrentValue#", value.ToSafeString());
                                                }
                                                //条件值
                                                if (errorMsg.Contains("#Value#"))
                                                {
                                                    this.ErrorText = errorMsg.Replace("#Value#", max.ToSafeString());
                                                }
                                            }
                                            else
                                            {
                                                this.ErrorText = errorMsg;
                                            }
                                            node.SetAttribute("Validated", Boolean.FalseString);
                                            valdited = false;

                                        }
                                        else
                                        {
                                            node.SetAttribute("Validated", "True");
                                            var count1 = TestNode.XPath2Evaluate("count(Validated/Content[@Validated='False'])");
                                            if (Nodevalue != null && Convert.ToInt32(count1) == 0)
                                            {
                                                this.ErrorText = "";
                                            }
                                        }
                                    }
                                }
                                DataModel tes = new DataModel(TestNode);

                                if (valdited)
                                    tes.SetValue("ErrorCount", "0", true);
                                else
                                {
                                    var ErrorCount = tes.GetValueAsInt("ErrorCount");

                                    tes.SetValue("ErrorCount", ErrorCount, true);
                                }
                            }


                        }
                    }
                }

                /// <summary>
                /// Reads ColSpan from this row's cell named after the column's header node and uses
                /// 1 when it is absent or not an integer. Columns without a HeaderDataModel header,
                /// such as the row number column, span 1.
                /// </summary>
                public int GetColSpan(XTableColumn col)
                {
                    if (col.Header is HeaderDataModel)
                    {
                        var nodename = (col.Header as HeaderDataModel).NodeName;
                        return new CellDataModel(new WeakReference(this), XPath + "/" + nodename).GetValue("ColSpan", null, null, null)
                            .ToSafeInt(1);
                    }
                    return 1;
                }

                /// <summary>
                /// 根据该列节点是否存在判断该列是否显示
                /// </summary>
                public bool GetVisible(XTableColumn col)
                {
                    // Columns without a HeaderDataModel header, such as the row number column, are
                    // always shown.
                    if (col.Header is HeaderDataModel)
                    {
                        var node = Node.SelectSingleNode((col.Header as HeaderDataModel).NodeName);
                        if (node != null)
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
            }
        }
    }
}
