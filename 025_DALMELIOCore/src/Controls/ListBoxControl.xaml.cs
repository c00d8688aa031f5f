/*
 * Presents and edits an ordered list of score bands stored in XML, where each row has two bound
 * boxes, a deduction and a weight. Model.ReLoad builds one Range per child of the sibling Default
 * node. It splits each row's Template into label text and the names of the Item fields the row
 * reads. Every Range gets the same RangeList, so its setters can find neighbours by Index. An
 * accepted bound edit is written to this row's Item, copied to the adjacent row's shared bound,
 * and then the inclusive/exclusive labels are rebuilt. MsgInfo and Model.Check write a Validated
 * flag and ErrorCount into the data node and produce the error text, while the add and delete
 * commands insert or remove matching Default and Item nodes and renumber Index to match list
 * position.
 */
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// ListBoxControl.xaml 的交互逻辑
    /// </summary>
    public partial class ListBoxControl : UserControl
    {
        /// <summary>
        /// Builds the Model from the path and control definition node; readOnly set to true makes
        /// Model.ReadOnly true regardless of any Editable setting.
        /// </summary>
        public ListBoxControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            // ItemsSource is cleared, then pointed at the model's RangeList, the same collection
            // every Range holds in Ranges, so rows the commands add or remove appear in the list.
            this.RangeList.ItemsSource = null;
            this.model = new Model(path, control, readOnly);
            DataContext = model;
            this.RangeList.ItemsSource = this.model.RangeList; ;
        }
        Model model;

        /// <summary>
        /// Validates every row of the list the edited range belongs to, not only that range, and
        /// returns the first error text, or an empty string when all rows pass. Each outcome also
        /// writes Validated (False/True) on the XmlDataSet child of the model's node and ErrorCount
        /// (1/0) on the node itself.
        /// </summary>
        private string MsgInfo(Range range)
        {
            XmlNode control = model.Node;

            foreach (var xx in range.Ranges)
            {
                // An empty lower, upper or deduction box stops the check at once; the weight box
                // is not checked here.
                if (xx.TextBox1 == "" || xx.TextBox2 == "" || xx.TextBox3 == "")
                {
                    new DataModel(control.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                    new DataModel(control).SetValue("ErrorCount", "1", false);
                    return "文本框不能为空";
                }

                // Rows with NAL or - in either bound skip the order check; otherwise the second
                // box must be numerically greater, e.g. 10 and 20 pass, 20 and 10 or 10 and 10
                // fail. Unlike Model.Check, there is no check here that adjacent rows meet.
                if (xx.TextBox1 != "NAL" && xx.TextBox2 != "NAL" && xx.TextBox1 != "-" && xx.TextBox2 != "-" && Convert.ToDecimal(xx.TextBox2) <= Convert.ToDecimal(xx.TextBox1))
                {
                    new DataModel(control.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                    new DataModel(control).SetValue("ErrorCount", "1", false);
                    return "后值必须大于前值";
                }
            }

            // Reached only when every row passed both checks.
            new DataModel(control.SelectSingleNode("XmlDataSet")).SetValue("Validated", "True", false);
            new DataModel(control).SetValue("ErrorCount", "0", false);
            return "";
        }

        /// <summary>
        /// 区间范围文本改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text box's DataContext is its row's Range; the message goes straight into the
            // Msg element rather than through Model.Msg.
            var sss = (sender as TextBox).DataContext as Range;
            Msg.Text = MsgInfo(sss);
        }

        /// <summary>
        /// One editable row. Its bounds, deduction and weight are read from the XML under ItemNode
        /// on every get, so the _textBox1 field that the setter writes is not what the getter
        /// returns. Ranges is null while ReLoad or AddCommandHandler fill the row, which makes the
        /// setters take a plain write path; once Ranges is set, edits are validated and spread to
        /// the adjacent row.
        /// </summary>
        public class Range : DataModel
        {
            #region 属性

            private string _guid;
            public string GUID
            {
                get { return _guid; }
                set { SetProperty(ref _guid, value, "GUID"); }
            }

            /// <summary>
            /// Position in Ranges; the setters find neighbours by Index ± 1 and Model.Check indexes
            /// RangeList with it, so it must be renumbered after any insert or removal.
            /// </summary>
            public int Index { get; set; }

            private string _TextBox1Visible;
            /// <summary>
            /// Visibility name as text; ReLoad sets Collapsed when either bound is NAL.
            /// </summary>
            public string TextBox1Visible
            {
                get { return _TextBox1Visible; }
                set { SetProperty(ref _TextBox1Visible, value, "TextBox1Visible"); }
            }

            private string _enabled;
            /// <summary>
            /// Boolean as text; False for every row in a 投标 solution.
            /// </summary>
            public string Enabled
            {
                get { return _enabled; }
                set { SetProperty(ref _enabled, value, "Enabled"); }
            }

            private string _textBlock1;
            public string TextBlock1 { get { return _textBlock1; } set { SetProperty(ref _textBlock1, value, "TextBlock1"); } }


            private string _textBox1;
            public string TextBox1
            {
                get
                {

                    // Row 0 shows its 上区间 here and every later row its 下区间, so for rows after the
                    // first this box holds the lower bound and TextBox2 the upper.
                    if (Index == 0)
                    {
                        return new DataModel(ItemNode).GetValue("上区间", "TextBox1", this).ToSafeString();
                    }
                    else
                    {
                        return new DataModel(ItemNode).GetValue("下区间", "TextBox1", this).ToSafeString();
                    }
                }
                set
                {
                    // Load path: Ranges is still null while the row is being filled, so the value
                    // is stored without validation, neighbour sync or ReSetMark.
                    if (Ranges == null)
                    {
                        if (Index == 0)
                        {
                            this.SetValue("上区间", value, false);
                        }
                        else
                        {
                            this.SetValue("下区间", value, false);
                        }
                        OnPropertyChanged("TextBox1");//通知更新
                        SetProperty(ref _textBox1, value, "TextBox1");
                        return;
                    }

                    // The edited bound is shared with the next row: this row's 下区间 must equal the
                    // following row's 上区间, which Model.Check later verifies.
                    Range nextRange = Ranges.FirstOrDefault(p => p.Index == (Index + 1));

                    // With no following row, the value is discarded and nothing is written.
                    if (nextRange == null)
                        return;

                    // Only numbers are range-checked; NAL and - pass straight through. A rejected
                    // value leaves the XML unchanged after the warning.
                    if (value != null && value != "NAL" && value != "-")//如果XML里的上一个值不为空则校验
                    {
                        if (!CheckAndSetXml(nextRange.GUID, nextRange.Control, "上区间", value))
                            return;
                    }

                    //这样才能刷新当前控件
                    this.SetValue("下区间", value, false);
                    OnPropertyChanged("TextBox1");//通知更新
                    SetProperty(ref _textBox1, value, "TextBox1");

                    // Besides SetValue on this Range, 下区间 is written on this row's Item node,
                    // which the getters read.
                    new DataModel(ItemNode).SetValue("下区间", value, false);

                    // The next row's 上区间, which it exposes as TextBox2 since its Index is at least
                    // 1, is rewritten only when it differs, e.g. entering 30 here makes the next
                    // row's upper bound 30.
                    if (nextRange.TextBox2 != value)
                    {
                        new DataModel(nextRange.ItemNode).SetValue("上区间", value, false);
                    }
                    // Labels and inclusion flags depend on the bounds of all rows, so they are
                    // rebuilt after each accepted edit.
                    ReSetMark();
                }
            }

            private string _textBlock2;
            public string TextBlock2 { get { return _textBlock2; } set { SetProperty(ref _textBlock2, value, "TextBlock2"); } }


            public string TextBox2
            {
                get
                {
                    // Mirror of TextBox1: row 0 exposes 下区间 here, every later row its 上区间.
                    if (Index == 0)
                    {
                        return new DataModel(ItemNode).GetValue("下区间", "TextBox2", this).ToSafeString();
                    }
                    else
                    {
                        return new DataModel(ItemNode).GetValue("上区间", "TextBox2", this).ToSafeString();
                    }
                }
                set
                {
                    // Load path as in TextBox1, but no backing field is touched.
                    if (Ranges == null)
                    {
                        if (Index == 0)
                        {
                            this.SetValue("下区间", value, false);
                        }
                        else
                        {
                            this.SetValue("上区间", value, false);
                        }
                        OnPropertyChanged("TextBox2");//通知更新
                        return;
                    }
                    if (Index == 0)
                    {
                        // Row 0's 下区间 is shared with row 1's 上区间, so the first row pushes its
                        // value forward to the next row.
                        Range nextRange = Ranges.FirstOrDefault(p => p.Index == (Index + 1));
                        if (nextRange == null)
                            return;

                        if (value != null && value != "-" && !CheckAndSetXml(nextRange.GUID, nextRange.Control, "上区间", value))
                            return;

                        this.SetValue("下区间", value, false);
                        OnPropertyChanged("TextBox2");//通知更新
                        new DataModel(ItemNode).SetValue("下区间", value, false);

                        if (nextRange.TextBox2 != value)
                        {
                            new DataModel(nextRange.ItemNode).SetValue("上区间", value, false);
                        }
                    }
                    else if (Index == 1)
                    {
                        // Row 1's upper bound pairs with row 0's 下区间, which row 0 exposes as
                        // TextBox2, hence the comparison with prevRange.TextBox2 below.
                        Range prevRange = Ranges.FirstOrDefault(p => p.Index == (Index - 1));
                        if (prevRange == null)
                            return;
                        if (value != null && value != "-" && !CheckAndSetXml(prevRange.GUID, prevRange.Control, "下区间", value))
                            return;

                        this.SetValue("上区间", value, false);
                        OnPropertyChanged("TextBox2");//通知更新
                        new DataModel(ItemNode).SetValue("上区间", value, false);

                        if (prevRange.TextBox2 != value)
                        {
                            new DataModel(prevRange.ItemNode).SetValue("下区间", value, false);
                        }
                    }
                    else
                    {
                        // From row 2 on, the previous row exposes its 下区间 as TextBox1, so the
                        // comparison uses TextBox1; e.g. setting row 3's upper bound to 50 sets
                        // row 2's lower bound to 50.
                        Range prevRange = Ranges.FirstOrDefault(p => p.Index == (Index - 1));
                        if (prevRange == null)
                            return;
                        if (value != null && value != "-" && !CheckAndSetXml(prevRange.GUID, prevRange.Control, "下区间", value))
                            return;

                        this.SetValue("上区间", value, false);
                        OnPropertyChanged("TextBox2");//通知更新
                        new DataModel(ItemNode).SetValue("上区间", value, false);

                        if (prevRange.TextBox1 != value)
                        {
                            new DataModel(prevRange.ItemNode).SetValue("下区间", value, false);
                        }
                    }
                    // Runs after whichever branch accepted the value.
                    ReSetMark();
                }
            }

            private string _textBlock3;
            public string TextBlock3 { get { return _textBlock3; } set { SetProperty(ref _textBlock3, value, "TextBlock3"); } }

            private string _textBox3;
            public string TextBox3
            {
                // Deduction, read from the 扣分 child of the Item node.
                get { return new DataModel(ItemNode).GetValue("扣分", "TextBox3", this).ToSafeString(); }
                set
                {
                    // An empty entry clears the deduction without validation, since
                    // CheckAndSetXml2 would reject empty text.
                    if (value == "")
                    {
                        SetValue("扣分", value, false);
                        OnPropertyChanged("TextBox3");//通知更新
                        new DataModel(ItemNode).SetValue("扣分", value, false);
                        return;
                    }
                    // Non-empty values must lie in 0–100 with at most two decimals; unlike the
                    // bounds, no neighbour changes and ReSetMark is not run.
                    if (value != null && !CheckAndSetXml2(GUID, "扣分", value))
                        return;

                    SetValue("扣分", value, false);
                    OnPropertyChanged("TextBox3");//通知更新

                    new DataModel(ItemNode).SetValue("扣分", value, false);
                }
            }

            private string _textBlock4;
            public string TextBlock4 { get { return _textBlock4; } set { SetProperty(ref _textBlock4, value, "TextBlock4"); } }


            public string TextBox4
            {
                // Weight, read from the 权重 child; the setter follows the same rules as the
                // deduction.
                get { return new DataModel(ItemNode).GetValue("权重", "TextBox4", this).ToSafeString(); }
                set
                {
                    if (value == "")
                    {
                        SetValue("权重", value, false);
                        OnPropertyChanged("TextBox4");//通知更新
                        new DataModel(ItemNode).SetValue("权重", value, false);
                        return;
                    }
                    if (value != null && !CheckAndSetXml2(GUID, "权重", value))
                        return;

                    SetValue("权重", value, false);
                    OnPropertyChanged("TextBox4");//通知更新

                    new DataModel(ItemNode).SetValue("权重", value, false);
                }
            }

            private string _textBlock5;
            public string TextBlock5 { get { return _textBlock5; } set { SetProperty(ref _textBlock5, value, "TextBlock5"); } }

            private ObservableCollection<Range> _ranges;
            /// <summary>
            /// The Model's RangeList itself, shared by all rows; null until the loader assigns it.
            /// </summary>
            public ObservableCollection<Range> Ranges { get { return _ranges; } set { SetProperty(ref _ranges, value, "Ranges"); } }

            private XmlNode _control;
            /// <summary>
            /// Control definition node; ReSetMark resolves each row's Item three levels up from it.
            /// </summary>
            public XmlNode Control { get { return _control; } set { SetProperty(ref _control, value, "Control"); } }

            private XmlNode _itemNode;
            /// <summary>
            /// Item node holding this row's values; the getters read it and the setters write it.
            /// </summary>
            public XmlNode ItemNode { get { return _itemNode; } set { SetProperty(ref _itemNode, value, "ItemNode"); } }

            #endregion

            /// <summary>
            /// The base DataModel gets no path; stored values are reached through ItemNode.
            /// </summary>
            public Range(XmlNode itemNode, int index) : base(null)
            {
                this.ItemNode = itemNode;
                this.Index = index;
            }

            /// <summary>
            /// 重新设置评分依据
            /// </summary>
            private void ReSetMark()
            {
                // Top and Bottom end as the largest and smallest first-box value among rows whose
                // two bounds are both numbers; rows with NAL, - or empty bounds are skipped. Each
                // counted row, first and last included, gets its middle label and 上区间包含/下区间包含
                // flags from the sign of its first box.
                decimal Top = -100;
                decimal Bottom = 100;
                foreach (var item in Ranges)
                {
                    if (item.TextBox1 != "NAL" && item.TextBox2 != "NAL" && item.TextBox1 != "-" && item.TextBox2 != "-" && item.TextBox1 != "" && item.TextBox2 != "")
                    {
                        XmlNode itemNode = Control.SelectSingleNode("../../../Item[@GUID='" + item.GUID + "']");
                        if (Convert.ToDecimal(item.TextBox1) > Top)
                        {
                            Top = Convert.ToDecimal(item.TextBox1);
                        }
                        if (Convert.ToDecimal(item.TextBox1) < Bottom)
                        {
                            Bottom = Convert.ToDecimal(item.TextBox1);
                        }
                        decimal top = Convert.ToDecimal(item.TextBox1);
                        // Positive first box: lower end open, upper closed, e.g. 10 and 20 give
                        // "10% ＜ S ≤ 20".
                        if (top > 0)//定义上最大为大于
                        {
                            item.TextBlock2 = "% ＜ S ≤ ";
                            new DataModel(itemNode.SelectSingleNode("下区间包含")).SetValue("Value", "False", false);
                            new DataModel(itemNode.SelectSingleNode("上区间包含")).SetValue("Value", "True", false);
                        }
                        else if (top == 0 || (top < 0 && Convert.ToDecimal(item.TextBox2) > 0))//定义上>0为全包含
                        {
                            // A first box of 0, or a negative one whose second box is positive,
                            // closes both ends, e.g. -5 and 5 give "-5% ≤ S ≤ 5".
                            item.TextBlock2 = "% ≤ S ≤ ";
                            new DataModel(itemNode.SelectSingleNode("下区间包含")).SetValue("Value", "True", false);
                            new DataModel(itemNode.SelectSingleNode("上区间包含")).SetValue("Value", "True", false);
                        }
                        else //定义上包含最大为小于
                        {
                            // Both bounds at or below zero: lower end closed, upper open, e.g. -20
                            // and -10 give "-20% ≤ S ＜ -10".
                            item.TextBlock2 = "% ≤ S ＜ ";
                            new DataModel(itemNode.SelectSingleNode("下区间包含")).SetValue("Value", "True", false);
                            new DataModel(itemNode.SelectSingleNode("上区间包含")).SetValue("Value", "False", false);
                        }
                    }
                }
                // When every counted first box is negative, or no row was counted so Top keeps its
                // start of -100, row 1's label is made fully closed; only the text changes, not
                // the XML flags set above.
                if (Top < 0)
                {
                    Ranges[1].TextBlock2 = "% ≤ S ≤ ";
                }
                // Likewise, when every counted first box is above zero, or none was counted so
                // Bottom stays 100, the second-to-last row's label is fully closed.
                if (Bottom > 0)
                {
                    Ranges[Ranges.Count - 2].TextBlock2 = "% ≤ S ≤ ";
                }
                // With exactly three rows the single middle row is shown fully closed.
                if (Ranges.Count == 3)
                {
                    Ranges[1].TextBlock2 = "% ≤ S ≤ ";
                }
            }



            /// <summary>
            /// Accepts empty text and - as input still being typed; otherwise the text must parse
            /// as a decimal from -100 to 100 inclusive with at most two digits after the point.
            /// Every rejection shows the same warning and returns false.
            /// </summary>
            private bool CheckAndSetXml(string guid, XmlNode control, string lable, string value)
            {
                try
                {
                    if (value == "" || value == "-")
                        return true;

                    decimal vd = Convert.ToDecimal(value);
                    if (vd < -100 || vd > 100)
                    {
                        MessageBox.MessageInfo.Warning("请输入 -100~100之间的数字，最多保留两位小数");
                        return false;
                    }
                    // A point followed by more than two characters fails: for "12.345" the point
                    // is at 2 and the length 6, and 6 − 2 = 4 > 3; "12.34" gives 3 and passes.
                    if (value.Contains("."))
                    {
                        for (int i = 0; i < value.Length; i++)
                        {
                            if (value.Substring(i, 1) == "." && (value.Length - i) > 3)
                            {
                                MessageBox.MessageInfo.Warning("请输入 -100~100之间的数字，最多保留两位小数");
                                return false;
                            }
                        }
                    }
                    return true;
                }
                catch
                {
                    // Text that Convert.ToDecimal cannot parse ends here.
                    MessageBox.MessageInfo.Warning("请输入 -100~100之间的数字，最多保留两位小数");
                    return false;
                }
            }

            /// <summary>
            /// Same checks for the deduction and the weight, but the range is 0–100 and there is no
            /// shortcut for empty text or -, so - fails to parse and is rejected.
            /// </summary>
            private bool CheckAndSetXml2(string guid, string lable, string value)
            {
                try
                {
                    decimal vd = Convert.ToDecimal(value);
                    if (vd < 0 || vd > 100)
                    {
                        MessageBox.MessageInfo.Warning("请输入 0~100之间的数字，最多保留两位小数");

                        return false;
                    }
                    if (value.Contains("."))
                    {
                        for (int i = 0; i < value.Length; i++)
                        {
                            if (value.Substring(i, 1) == "." && (value.Length - i) > 3)
                            {
                                MessageBox.MessageInfo.Warning("请输入 0~100之间的数字，最多保留两位小数");
                                return false;
                            }
                        }
                    }
                    return true;
                }
                catch
                {
                    MessageBox.MessageInfo.Warning("请输入 0~100之间的数字，最多保留两位小数");
                    return false;
                }
            }
        }

        /// <summary>
        /// Owns the row list and the command handlers. Every XML node it edits is found relative to
        /// Control: three levels up is the data node holding the Item rows, the Default
        /// definitions, NewRowTemplate and XmlDataSet.
        /// </summary>
        public class Model : DataModel
        {
            #region 属性
            private string controlPath;

            private string _visibled = "Visible";
            private bool _readOnly;
            public Model(string path, XmlNode control, bool readOnly)
                : base(path)
            {
                this.Control = control;
                // The Visible expression is captured here so the Visible property can evaluate it
                // later.
                this._visibleExp = control.GetValue("Visible");
                _readOnly = readOnly;
                // Values that come back as the text 非数字 or as an unknown * or - operator message
                // are replaced by 0, so a failed calculation reads as zero.
                this.AfterGetValue += (string item, ref object value, ref bool handler) =>
                {
                    if (value.ToSafeString().Equals("非数字") || value.ToSafeString().Equals("Unknown Operator: \"*\"") || value.ToSafeString().Equals("Unknown Operator: \"-\""))
                        value = 0;
                };
                // ReLoad needs Control set, so it runs last.
                this.ReLoad();
            }

            public void ReLoad()
            {
                // In a 投标 solution the control is collapsed and every row is disabled below.
                if (GEB7ServiceManager.OptionsService.options.SlnType == "投标")//如果新建位投标文件
                {
                    Visibled = "Collapsed";
                }
                else
                {
                    Visibled = "Visible";
                }
                // Default holds one Control definition per row in display order; its child count
                // decides which row is first and which is last.
                XmlNode defaultNode = Control.SelectSingleNode("../../../Default");//获取默认节点
                RangeList = new ObservableCollection<Range>();//初始化区间集合

                int index = 0;
                foreach (XmlNode xe in defaultNode.ChildNodes)
                {
                    var template = xe.GetValue("Template");


                    var guid = xe.GetValue("GUID");
                    // Four {%name%} markers split the Template into nine groups: odd groups are
                    // label text, even groups the names of the Item children holding the values.
                    // For "a{%p%}b{%q%}c{%r%}d{%s%}e" the groups are a, p, b, q, c, r, d, s, e.
                    // The (.*) groups are greedy, so with more than four markers the last four are
                    // used.
                    Regex re = new Regex(@"(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)");
                    Match mc = re.Match(template);

                    // The Item with the same GUID becomes the row's ItemNode, so the getters can
                    // already read stored values while the row is being filled.
                    Range newRange = new Range(defaultNode.ParentNode.SelectSingleNode(@"Item[@GUID='" + xe.GetValue("GUID") + "']"), index);
                    newRange.GUID = guid;
                    newRange.TextBlock1 = mc.Groups[1].ToString();


                    // The first row is labelled " S > " and the last " S < "; middle rows take
                    // their label from the stored 上区间包含/下区间包含 flags, and both False gives an error
                    // text.
                    if (index == 0)
                    {
                        newRange.TextBlock2 = " S > ";
                    }
                    else if (index == defaultNode.ChildNodes.Count - 1)
                    {
                        newRange.TextBlock2 = " S < ";
                    }
                    else
                    {
                        if (GetXmlDataSet(guid, "上区间包含") == "True" && GetXmlDataSet(guid, "下区间包含") == "False")
                        {
                            newRange.TextBlock2 = "% ＜ S ≤ ";
                        }
                        else if (GetXmlDataSet(guid, "上区间包含") == "False" && GetXmlDataSet(guid, "下区间包含") == "True")
                        {
                            newRange.TextBlock2 = "% ≤ S ＜ ";
                        }
                        else if (GetXmlDataSet(guid, "上区间包含") == "True" && GetXmlDataSet(guid, "下区间包含") == "True")
                        {
                            newRange.TextBlock2 = "% ≤ S ≤ ";
                        }
                        else
                        {
                            newRange.TextBlock2 = "-----计算错误-----";
                        }
                    }

                    // Groups 5, 7 and 9 are the texts after the second, third and fourth markers;
                    // group 3 is not used on load.
                    newRange.TextBlock3 = mc.Groups[5].ToString();
                    newRange.TextBlock4 = mc.Groups[7].ToString();
                    newRange.TextBlock5 = mc.Groups[9].ToString();

                    if (GEB7ServiceManager.OptionsService.options.SlnType == "投标")//如果新建位投标文件
                    {
                        newRange.Enabled = "False";
                    }
                    else
                    {
                        newRange.Enabled = "True";
                    }
                    // Ranges is still null, so these setters only store values: no validation,
                    // neighbour copies or label rebuild happen during loading.
                    newRange.TextBox1 = GetXmlDataSet(guid, mc.Groups[2].ToString()); ;
                    // TextBox2 is read here before it is assigned below; its getter reads the Item
                    // node, so the stored value is already there.
                    if (newRange.TextBox1 == "NAL" || newRange.TextBox2 == "NAL")
                    {
                        newRange.TextBox1Visible = "Collapsed";
                    }
                    else
                    {
                        newRange.TextBox1Visible = "Visible";
                    }
                    newRange.TextBox2 = GetXmlDataSet(guid, mc.Groups[4].ToString());
                    newRange.TextBox3 = GetXmlDataSet(guid, mc.Groups[6].ToString());
                    newRange.TextBox4 = GetXmlDataSet(guid, mc.Groups[8].ToString());
                    // Assigning Ranges after the boxes is what switches later edits to the
                    // validating, neighbour-syncing path.
                    newRange.Ranges = RangeList;
                    newRange.Control = Control;
                    // Resolves the same Item node the constructor received, this time through
                    // Control.
                    newRange.ItemNode = Control.SelectSingleNode(@"../../../Item[@GUID='" + guid + "']");
                    RangeList.Add(newRange);

                    index = index + 1;
                }

                // Validates the whole list once so the stored Validated and ErrorCount match what
                // was loaded.
                Check(Control.SelectSingleNode("../../.."));
            }

            private string GetXmlDataSet(string GUID, string index)
            {
                // Reads Value from the named child of the Item whose GUID matches, e.g. index 上区间
                // reads Item[@GUID='g']/上区间.
                return Control.SelectSingleNode("../../../Item[@GUID='" + GUID + "']/" + index).GetValue("Value");
            }

            /// <summary>
            /// 删除操作
            /// </summary>
            public RelayCommand DeleteCommand
            {
                get
                {
                    // A new RelayCommand is built on every read of the property.
                    return new RelayCommand(DeleteCommandHandler);
                }
            }

            public RelayCommand AddCommand
            {
                get
                {
                    return new RelayCommand(AddCommandHandler);
                }
            }

            /// <summary>
            /// Removes the selected row from the Default definitions, the data Items and RangeList,
            /// then renumbers Index and revalidates. A row whose definition has Editable False
            /// cannot be deleted. Any exception ends the handler silently, and the selection is
            /// cleared in every case.
            /// </summary>
            private void DeleteCommandHandler(object sender)
            {
                try
                {
                    if (SelectedList == null)
                    {
                        MessageBox.MessageInfo.Warning("请选择要删除的行");
                        return;
                    }

                    var selectGUID = SelectedList.GUID;
                    var defaultControl = Control.SelectSingleNode("../../../Default");
                    var moveControl = defaultControl.SelectSingleNode("Control[@GUID='" + SelectedList.GUID + "']");

                    if (moveControl.GetValue("Editable") == "False")
                    {
                        MessageBox.MessageInfo.Warning("当前行为默认行，不可删除");
                        return;
                    }
                    // The definition and the data Item are removed separately, each found by the
                    // row's GUID.
                    new DataModel(defaultControl).Node.RemoveChild(moveControl);

                    var itemControl = Control.SelectSingleNode("../../..");
                    moveControl = itemControl.SelectSingleNode("Item[@GUID='" + SelectedList.GUID + "']");
                    new DataModel(itemControl).Node.RemoveChild(moveControl);

                    // Neighbouring bounds are not rejoined; if they no longer meet, Check reports
                    // 区间范围不闭合.
                    RangeList.Remove(SelectedList);
                    int index = 0;
                    // Index must equal list position again, since the setters and Check rely on
                    // it.
                    foreach (var item in RangeList)
                    {
                        item.Index = index;
                        index++;
                    }
                    Check(itemControl);
                }
                catch
                {
                    return;
                }
                finally
                {
                    SelectedList = null;
                }
            }

            /// <summary>
            /// Validates the list in order and stops at the first failing row, setting Msg and
            /// writing Validated False on XmlDataSet and ErrorCount 1 on the given node; when every
            /// row passes it writes True and 0 and clears Msg.
            /// </summary>
            private void Check(XmlNode xmlDataSetNode)
            {
                //检查最后两个区间的说明
                if (RangeList.Count == 3)
                {
                    RangeList[1].TextBlock2 = "% ≤ S ≤ ";
                }

                foreach (var item in RangeList)
                {
                    // The weight box is not checked.
                    if (item.TextBox1 == "" || item.TextBox2 == "" || item.TextBox3 == "")
                    {
                        new DataModel(xmlDataSetNode.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                        new DataModel(xmlDataSetNode).SetValue("ErrorCount", "1", false);
                        this.Msg = "文本框不能为空";
                        return;
                    }
                    // A bare - is reported as not a valid number.
                    if (item.TextBox1 == "-" || item.TextBox2 == "-")
                    {
                        new DataModel(xmlDataSetNode.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                        new DataModel(xmlDataSetNode).SetValue("ErrorCount", "1", false);
                        this.Msg = "请输入正确的数字";
                        return;
                    }

                    // Unless either bound is NAL, the first box must be below the second, e.g. 20
                    // and 10, or 10 and 10, fail.
                    if (item.TextBox1 != "NAL" && item.TextBox2 != "NAL" && Convert.ToDecimal(item.TextBox1) >= Convert.ToDecimal(item.TextBox2))
                    {
                        new DataModel(xmlDataSetNode.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                        new DataModel(xmlDataSetNode).SetValue("ErrorCount", "1", false);
                        this.Msg = "后值必须大于前值";
                        return;
                    }

                    // From index 2 on, this row's upper bound must equal the previous row's lower
                    // bound. The comparison is on text, so 10 and 10.0 do not match; row 1 is not
                    // compared with row 0 here.
                    if (item.Index > 1 && item.TextBox2 != RangeList[item.Index - 1].TextBox1)
                    {
                        new DataModel(xmlDataSetNode.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                        new DataModel(xmlDataSetNode).SetValue("ErrorCount", "1", false);
                        this.Msg = "区间范围不闭合，请检查";
                        return;
                    }
                }
                new DataModel(xmlDataSetNode.SelectSingleNode("XmlDataSet")).SetValue("Validated", "True", false);
                new DataModel(xmlDataSetNode).SetValue("ErrorCount", "0", false);
                this.Msg = "";
            }

            /// <summary>
            /// 添加操作
            /// </summary>
            /// <param name="sender"></param>
            private void AddCommandHandler(object sender)
            {
                // Adds an empty row just before the last one. A deep copy of
                // NewRowTemplate/Control gets a new GUID and goes before the last child of
                // Default, so the last definition stays last.
                var newRow = Control.SelectSingleNode("../../../NewRowTemplate/Control").Clone();

                var guid = GuidHepler.GetGuid();
                var defaultControl = Control.SelectSingleNode("../../../Default");

                //修改控件定义节点的内容
                (newRow as XmlElement).SetAttribute("GUID", guid);
                new DataModel(defaultControl).Node.InsertBefore(newRow, defaultControl.LastChild);

                //修改数据集节点的内容
                var itemControl = Control.SelectSingleNode("../../..");
                // The data Item is copied from the first Item, given the new GUID and UserDefined
                // False, and its two bounds and deduction are blanked while its weight is kept.
                var newItemRow = Control.SelectSingleNode("../../../Item").Clone();
                (newItemRow as XmlElement).SetAttribute("GUID", guid);
                (newItemRow as XmlElement).SetAttribute("UserDefined", "False");
                //清空数据内容
                (newItemRow.SelectSingleNode(@"上区间") as XmlElement).SetAttribute("Value", "");
                (newItemRow.SelectSingleNode(@"下区间") as XmlElement).SetAttribute("Value", "");
                (newItemRow.SelectSingleNode(@"扣分") as XmlElement).SetAttribute("Value", "");

                // Inserted before the last child of the data node.
                new DataModel(itemControl).Node.InsertBefore(newItemRow, itemControl.LastChild);

                //同步控件数据
                var itemRowControl = Control.SelectSingleNode("../../../Item[@GUID='" + guid + "']");

                var template = newRow.GetValue("Template");
                Regex re = new Regex(@"(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)");
                Match mc = re.Match(template);

                // Index Count − 1 is the slot this row takes once the current last row moves after
                // it, e.g. with 3 rows the new row becomes index 2 and the old last row index 3.
                Range newRange = new Range(itemRowControl, RangeList.Count - 1);
                newRange.GUID = guid;

                if (GEB7ServiceManager.OptionsService.options.SlnType == "投标")//如果新建位投标文件
                {
                    newRange.Enabled = "False";
                }
                else
                {
                    newRange.Enabled = "True";
                }
                newRange.TextBlock1 = mc.Groups[1].ToString();
                // Unlike ReLoad, the middle label comes straight from the template's third group;
                // ReSetMark replaces it once both bounds hold numbers and a bound edit runs it.
                newRange.TextBlock2 = mc.Groups[3].ToString();
                newRange.TextBlock3 = mc.Groups[5].ToString();
                newRange.TextBlock4 = mc.Groups[7].ToString();
                newRange.TextBlock5 = mc.Groups[9].ToString();
                newRange.TextBox1Visible = "Visible";
                // Ranges is still null, so these assignments only store the values.
                newRange.TextBox1 = "";
                newRange.TextBox2 = "";
                newRange.TextBox3 = "";
                // The weight copied from the first Item passes through the weight setter, so a
                // non-empty value is validated and a bad one shows a warning.
                newRange.TextBox4 = itemRowControl.SelectSingleNode(@"权重").GetValue("Value");
                newRange.Ranges = RangeList;
                newRange.Control = Control;
                var lastRange = RangeList.LastOrDefault();

                //保留最后一个index顺序
                RangeList.Remove(RangeList.LastOrDefault());
                RangeList.Add(newRange);
                RangeList.Add(lastRange);

                // The new row's boxes are empty, so the list is marked invalid at once.
                new DataModel(itemControl.SelectSingleNode("XmlDataSet")).SetValue("Validated", "False", false);
                new DataModel(itemControl).SetValue("ErrorCount", "1", false);
                this.Msg = "文本框不能为空";
                int index = 0;
                foreach (var item in RangeList)
                {
                    item.Index = index;
                    index++;
                }
            }

            private string _visibleExp { get; set; }

            /// <summary>
            /// 获取
            /// </summary>
            public string Visibled
            {
                get { return _visibled; }
                set { SetProperty(ref _visibled, value, "Visibled"); }
            }

            private XmlNode Control { get; set; }

            private bool _visible = false;
            /// <summary>
            /// The getter evaluates the Visible expression from the control definition on every
            /// read.
            /// </summary>
            public bool Visible { get { return EvalExpression(_visibleExp, "Visible"); } set { SetProperty(ref _visible, value, "Visible"); } }

            /// <summary>
            /// The constructor flag wins. Otherwise an Editable value from the DataModel at
            /// controlPath decides, then the control's Editable attribute, and with neither the
            /// control is editable; the result is the inverse of that editable value.
            /// </summary>
            public bool ReadOnly
            {
                get
                {
                    if (_readOnly) return true;
                    var value = true;
                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable")))
                        value = new DataModel(controlPath).GetValue("Editable", "ReadOnly", this).ToSafeBoolean();
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                        value = Control.GetValue("Editable").ToSafeBoolean();
                    return !value;
                }
            }

            /// <summary>
            /// 如果输入框会加大文字框
            /// </summary>
            public String ValueColSpan
            {
                get
                {
                    // Returns 2 only when InputType is present and equals Large; otherwise 1.
                    if ((this.Control as XmlElement).HasAttribute("InputType"))
                    {
                        if (!this.Control.GetValue("InputType").Equals("Large"))
                        {
                            return "1";
                        }
                        else
                        {
                            return "2";
                        }
                    }
                    return "1";
                }
            }

            private string _msg = "";
            /// <summary>
            /// Error text from Check or AddCommandHandler; empty means the list is valid.
            /// </summary>
            public string Msg { get { return _msg; } set { SetProperty(ref _msg, value, "Msg"); } }

            /// <summary>
            /// 基础数据
            /// </summary>
            private ObservableCollection<Range> _rangeList;
            /// <summary>
            /// ReLoad replaces this with a new collection and hands that collection to every Range
            /// as Ranges.
            /// </summary>
            public ObservableCollection<Range> RangeList { get { return _rangeList; } set { SetProperty(ref _rangeList, value, "RangeList"); } }

            private Range _selectedList;
            /// <summary>
            /// Row chosen for deletion; the delete handler always resets it to null.
            /// </summary>
            public Range SelectedList { get { return _selectedList; } set { SetProperty(ref _selectedList, value, "SelectedList"); } }
            #endregion
        }
    }
}
