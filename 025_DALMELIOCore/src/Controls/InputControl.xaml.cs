/*
 * WPF view models and converters that turn XML control descriptions into bound form fields and
 * decide whether header-driven columns can be edited. InputControl, FourInputControl and
 * TimeControl each build a nested DataModel subclass from their XmlNode, reading the Template,
 * Path, Visible, Editable and InputType attributes, and set it as the DataContext. Their Value
 * properties read and write through DataModel.GetValue/SetValue, keyed by names parsed from the
 * template. The two header converters combine Header entries from the parent's "Controls"
 * extension node with the row's own Editable value. TabItemModel moves the tab selection away from
 * a tab that becomes hidden, and BaseInfoListenModel asks its parent TabControlModel to reload
 * when specific named items change.
 */
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// InputControl.xaml 的交互逻辑
    /// <![CDATA[
    /// <Input Name="说明" Template="输入序号" Value="说明"/>
    /// ]]>
    /// </summary>
    public partial class InputControl : UserControl
    {
        /// <summary>
        /// 传递路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="control"></param>
        /// <param name="readOnly">只读则作为一个引子传递</param>
        public InputControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            // The model is created after InitializeComponent has built the XAML tree and is then
            // assigned as DataContext; it is also kept in a field.
            model = new Model(path, control, readOnly);
            DataContext = model;
        }
        Model model;

        class Model : DataModel
        {
            /// <summary>
            /// 为模版时保存当前节点
            /// </summary>
            XmlNode Control { get; set; }
            /// <summary>
            /// Only "Value1" is validated, by passing the data name and the property name to
            /// validate; every other column name returns null.
            /// </summary>
            public override string this[string columnName] { get { if (columnName.Equals("Value1")) return validate(_name1, "Value1"); return null; } }
            /// <summary>
            /// Path of the bound data item (constructor path + "/" + data name); ReadOnly uses it
            /// to look for an Editable value on the data itself.
            /// </summary>
            string controlPath;
            public Model(string path, XmlNode control, bool readOnly)
                : base(path)
            {
                Control = control;
                string template = control.GetValue("Template");
                // The Path attribute names the data item; when it is missing or empty, the
                // Template text serves as both label and data name. Example: Template="说明" with no
                // Path gives _name1 "说明", controlPath "<path>/说明" and Text1 "说明：".
                _name1 = control.GetValue("Path");
                if (string.IsNullOrEmpty(_name1)) _name1 = template;
                controlPath = path + "/" + _name1;


                Text1 = template + "：";

                _visibleExp = control.GetValue("Visible");
                _readOnly = readOnly;
                // Values that read back as the text 非数字 or as an unknown-operator message for "*"
                // or "-" are replaced with 0, so the field shows 0 instead of that text; the
                // handled flag is left unchanged.
                this.AfterGetValue += new AlterValueHandler((string item, ref object value, ref bool handler) =>
                {
                    if (value.ToSafeString().Equals("非数字") || value.ToSafeString().Equals("Unknown Operator: \"*\"") || value.ToSafeString().Equals("Unknown Operator: \"-\""))
                    {
                        value = 0;
                    }
                    ;
                });
            }

            bool _readOnly;
            public bool ReadOnly
            {
                get
                {
                    // A read-only flag passed to the constructor overrides every Editable setting.
                    if (_readOnly) { return true; }
                    // readonlyflag actually holds "editable" and defaults to true, so a field with
                    // no Editable setting anywhere is editable.
                    bool readonlyflag = true;
                    // An Editable value on the data item takes precedence and is evaluated through
                    // GetValue with this model as context; the Editable attribute on the control
                    // XML is used only when the data has none. Example: no data value and
                    // Editable="false" on the control gives readonlyflag false, so ReadOnly is
                    // true.
                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable"))) readonlyflag = new DataModel(controlPath).GetValue("Editable", "ReadOnly", this).ToSafeBoolean();
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable"))) readonlyflag = Control.GetValue("Editable").ToSafeBoolean();
                    return !readonlyflag;
                }
            }

            /// <summary>
            /// Reads Required from this model's child element named by the data name, so the flag
            /// travels with the data rather than with the control XML.
            /// </summary>
            public bool Required { get { return (this.Node.SelectSingleNode(_name1) as XmlElement).GetValueAsBoolean("Required"); } }
            string _visibleExp { get; set; }
            bool _visible;
            /// <summary>
            /// The getter ignores _visible and re-evaluates the Visible expression on every read,
            /// so a value that is set is only stored in the field.
            /// </summary>
            public bool Visible { get { return EvalExpression(this._visibleExp); } set { SetProperty(ref _visible, value); } }
            string _text1;
            public string Text1 { get { return _text1; } set { SetProperty(ref _text1, value); } }
            string _name1;
            string _value1;
            /// <summary>
            /// Each read re-fetches the value through GetValue and caches it in _value1; the setter
            /// writes to the data first and then updates the field.
            /// </summary>
            public string Value1 { get { return _value1 = this.GetValue(_name1, "Value1").ToString(); } set { this.SetValue(_name1, value); SetProperty(ref _value1, value); } }
            /// <summary>
            /// Returns "2" only when InputType is exactly "Large" (case-sensitive); a missing
            /// attribute or any other value gives "1".
            /// </summary>
            public string ValueColSpan
            {
                get
                {
                    if ((Control as XmlElement).HasAttribute("InputType"))
                    {
                        if (!Control.GetValue("InputType").Equals("Large")) return "1";
                        else return "2";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }
        }
    }

    /// <summary>
    /// FourInputControl.xaml 的交互逻辑
    /// <![CDATA[
    /// <Math Template="个{%Value1%}计价{%Value2%}应计工程量{%Value3%}基价{%Value4%}" Name=""/>
    /// ]]>
    /// </summary>
    public partial class FourInputControl : UserControl
    {
        /// <summary>
        /// 传递路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="control"></param>
        /// <param name="readOnly">只读则作为一个引子传递</param>
        public FourInputControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            model = new Model(path, control, readOnly);
            DataContext = model;
        }
        Model model;

        class Model : DataModel
        {
            /// <summary>
            /// 为模版时保存当前节点
            /// </summary>
            XmlNode Control { get; set; }
            /// <summary>
            /// Each of the four values is validated against its own data name parsed from the
            /// template; any other column returns null.
            /// </summary>
            public override string this[string columnName] { get { if (columnName.Equals("Value1")) return validate(_name1, "Value1"); if (columnName.Equals("Value2")) return validate(_name2, "Value2"); if (columnName.Equals("Value3")) return validate(_name3, "Value3"); if (columnName.Equals("Value4")) return validate(_name4, "Value4"); return null; } }
            public Model(string path, XmlNode control, bool readOnly)
                : base(path)
            {
                Control = control;
                string template = control.GetValue("Template");
                // The template must contain four {%name%} markers: the odd groups are the label
                // texts around them and the even groups are the data names. Example:
                // "个{%Value1%}计价{%Value2%}应计工程量{%Value3%}基价{%Value4%}" gives Text1 "个", _name1
                // "Value1", Text2 "计价", Text4 "基价" and Text5 "". With fewer than four markers the
                // match fails and every group, so every label and name, is empty. Because the
                // first group is greedy, markers beyond the last four stay inside Text1.
                var match = System.Text.RegularExpressions.Regex.Match(template, @"(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)");
                Text1 = match.Groups[1].ToString();
                Text2 = match.Groups[3].ToString();
                Text3 = match.Groups[5].ToString();
                Text4 = match.Groups[7].ToString();
                Text5 = match.Groups[9].ToString();
                _name1 = match.Groups[2].ToString();
                _name2 = match.Groups[4].ToString();
                _name3 = match.Groups[6].ToString();
                _name4 = match.Groups[8].ToString();

                _visibleExp = control.GetValue("Visible");
                _readOnly = readOnly;
            }

            bool _readOnly;
            public bool ReadOnly
            {
                get
                {
                    // Unlike InputControl, only the Editable attribute on the control XML is
                    // consulted here, not an Editable value on the data.
                    if (_readOnly) { return true; }
                    bool readonlyflag = true;
                    if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        try
                        {
                            // Convert.ToBoolean accepts only "True" or "False" in any letter case;
                            // any other text such as "0" throws, is swallowed, and leaves the
                            // field editable.
                            readonlyflag = Convert.ToBoolean(Control.GetValue("Editable"));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return !readonlyflag;
                }
            }
            string _visibleExp { get; set; }
            bool _visible;
            public bool Visible { get { return EvalExpression(this._visibleExp); } set { SetProperty(ref _visible, value); } }
            string _text1;
            public string Text1 { get { return _text1; } set { SetProperty(ref _text1, value); } }
            string _text2;
            public string Text2 { get { return _text2; } set { SetProperty(ref _text2, value); } }
            string _text3;
            public string Text3 { get { return _text3; } set { SetProperty(ref _text3, value); } }
            string _text4;
            public string Text4 { get { return _text4; } set { SetProperty(ref _text4, value); } }
            string _text5;
            public string Text5 { get { return _text5; } set { SetProperty(ref _text5, value); } }
            string _name1;
            string _value1;
            public string Value1 { get { return _value1 = this.GetValue(_name1, "Value1").ToString(); } set { this.SetValue(_name1, value); SetProperty(ref _value1, value); } }
            string _name2;
            string _value2;
            public string Value2 { get { return _value2 = this.GetValue(_name2, "Value2").ToString(); } set { this.SetValue(_name2, value); SetProperty(ref _value2, value); } }
            string _name3;
            string _value3;
            public string Value3 { get { return _value3 = this.GetValue(_name3, "Value3").ToString(); } set { this.SetValue(_name3, value); SetProperty(ref _value3, value); } }
            string _name4;
            string _value4;
            public string Value4 { get { return _value4 = this.GetValue(_name4, "Value4").ToString(); } set { this.SetValue(_name4, value); SetProperty(ref _value4, value); } }
        }
    }

    /// <summary>
    /// 2013-10-10添加时间控件
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// 传递路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="control"></param>
        /// <param name="readOnly">只读则作为一个引子传递</param>
        public TimeControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            model = new Model(path, control, readOnly);
            DataContext = model;
        }
        Model model;

        class Model : DataModel
        {
            /// <summary>
            /// 为模版时保存当前节点
            /// </summary>
            XmlNode Control { get; set; }
            /// <summary>
            /// Only "Value1" is validated; every other column name returns null.
            /// </summary>
            public override string this[string columnName] { get { if (columnName.Equals("Value1")) return validate(_name1, "Value1"); return null; } }
            private System.WeakReference parent;
            public Model(string path, XmlNode control, bool readOnly)
                : base(path)
            {
                Control = control;
                string template = control.GetValue("Template");
                // Same naming rule as InputControl: Path names the data item, falling back to the
                // Template text, and the label is the template followed by a full-width colon.
                _name1 = control.GetValue("Path");
                if (string.IsNullOrEmpty(_name1)) _name1 = template;

                Text1 = template + "：";

                _visibleExp = control.GetValue("Visible");
                _readOnly = readOnly;
                // Known error texts read back from the data are shown as 0 instead.
                this.AfterGetValue += new AlterValueHandler((string item, ref object value, ref bool handler) =>
                {
                    if (value.ToSafeString().Equals("非数字") || value.ToSafeString().Equals("Unknown Operator: \"*\"") || value.ToSafeString().Equals("Unknown Operator: \"-\""))
                    {
                        value = 0;
                    }
                    ;
                });
            }

            bool _readOnly;
            public bool ReadOnly
            {
                get
                {
                    // A constructor read-only flag wins; otherwise only a parseable Editable
                    // attribute on the control can make the field read-only, and unparseable text
                    // leaves it editable.
                    if (_readOnly) { return true; }
                    bool readonlyflag = true;
                    if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        try
                        {
                            readonlyflag = Convert.ToBoolean(Control.GetValue("Editable"));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return !readonlyflag;
                }
            }

            /// <summary>
            /// Reads Required from this model's child element named by the data name.
            /// </summary>
            public bool Required { get { return (this.Node.SelectSingleNode(_name1) as XmlElement).GetValueAsBoolean("Required"); } }
            /// <summary>
            /// "2" only for InputType exactly "Large", otherwise "1".
            /// </summary>
            public string ValueColSpan
            {
                get
                {
                    if ((Control as XmlElement).HasAttribute("InputType"))
                    {
                        if (!Control.GetValue("InputType").Equals("Large")) return "1";
                        else return "2";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }

            /// <summary>
            /// Same rule as ValueColSpan, but applied to the ControlType attribute: "2" only when
            /// it is exactly "Large".
            /// </summary>
            public string ControlType
            {
                get
                {
                    if ((Control as XmlElement).HasAttribute("ControlType"))
                    {
                        if (!Control.GetValue("ControlType").Equals("Large")) return "1";
                        else return "2";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }

            string _visibleExp { get; set; }
            bool _visible;
            /// <summary>
            /// Re-evaluated on every read; a value that is set is only stored in _visible.
            /// </summary>
            public bool Visible { get { return EvalExpression(this._visibleExp); } set { SetProperty(ref _visible, value); } }
            string _text1;
            public string Text1 { get { return _text1; } set { SetProperty(ref _text1, value); } }
            string _name1;
            string _value1;
            public string Value1 { get { return _value1 = this.GetValue(_name1, "Value1").ToString(); } set { this.SetValue(_name1, value); SetProperty(ref _value1, value); } }
        }
    }

    public class HeaderToEditableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region 投标拟定时默认可以编辑
            // For bidding projects the header rules are skipped, and this converter always returns
            // true.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
            {
                return true;
            }
            #endregion
            #region 原来的代码
            string path = string.Empty;

            // values[0] is either a column name or a DataModel whose NodeName is used as the
            // column name; values[1] must be the row's DataModel.
            if (!(values[0] is string))
            {
                //如果是 新版抽取 则 找出当前选中的节点
                path = ((DataModel)values[0]).NodeName;
            }
            else
            {
                path = (string)values[0];//values[0] is comparopn names Eg : 合同价,适用税率,计征税率,报审税额,审定税额,含专业口径价,价差,增减价
            }
            var item = (DataModel)values[1];
            // Despite its name, ReadOnly is returned unchanged, so true here means editable. It
            // starts as true, so a column with no header entry, or an empty path, is editable.
            bool ReadOnly = true;
            if (!string.IsNullOrEmpty(path))
            {
                //"C:\TempData\WorkSpace\TestProj_合同分类案例\JZJSSB\JSXM [0]\TZGS [0]\UserData.xml"
                System.Xml.XmlNode node = item.Node.ParentNode.GetExtensionNode("Controls").SelectSingleNode("Header").SelectSingleNode(path);//WorkSpace\Template\COUNT.xml[Controls/Header/Name]
                // Header entries are looked up under Controls/Header of the row's parent extension
                // node, by the column name.
                if (node != null)
                {
                    var editable = node.GetValue("Editable");//如果Editable属性有值
                    if (!string.IsNullOrEmpty(editable))
                    {
                        // Because the start value is true, this simply takes the header's Editable
                        // value; text other than True/False makes Convert.ToBoolean throw.
                        ReadOnly = ReadOnly && System.Convert.ToBoolean(editable);
                    }
                    var Exclude = node.GetValue("Exclude");//Exclude属性是一个const
                    // A true Exclude expression, evaluated against the row, inverts the header
                    // result. Example: Editable="true" with a true Exclude gives false.
                    if (!string.IsNullOrEmpty(Exclude) && item.EvalExpression(Exclude))
                    {
                        //如果为为真,则该列的editable全部设置为false,否则true;
                        ReadOnly = !ReadOnly;
                    }
                    #region 对首行数据进行处理
                    if (item != null)
                    {

                        // An Editable value on the row's own child for this column overrides both
                        // the header and Exclude. This step runs only when a header entry exists,
                        // and that child is expected to be present.
                        var editable2 = item.Node.SelectSingleNode(path).GetValue("Editable");
                        if (!string.IsNullOrEmpty(editable2))
                        {
                            ReadOnly = System.Convert.ToBoolean(editable2);
                        }
                    #endregion
                    }
                }
            }
            return ReadOnly;
            #endregion
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; converting back is not supported.
            throw new NotImplementedException();
        }
    }
    public class HeaderToReadOnlyConverter : IMultiValueConverter
    {
        /// <summary>
        /// Same computation as HeaderToEditableConverter, returning the negated result, so the two
        /// converters can be bound to the editable and read-only properties of one cell.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region 投标拟定时默认可以编辑
            // For bidding projects this converter returns false, the negation of what
            // HeaderToEditableConverter returns for them.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
            {
                return false;
            }
            #endregion
            #region 原来的代码
            string path = string.Empty;
            if (!(values[0] is string))
            {
                path = ((DataModel)values[0]).NodeName;
            }
            else
            {
                path = (string)values[0];
            }
            var item = (DataModel)values[1];
            // Holds the editable result, negated on return. Example: with no header entry it stays
            // true and the converter returns false.
            bool ReadOnly = true;
            if (!string.IsNullOrEmpty(path))
            {
                var node = item.Node.ParentNode.GetExtensionNode("Controls").SelectSingleNode("Header").SelectSingleNode(path);
                if (node != null)
                {
                    var editable = node.GetValue("Editable");
                    if (!string.IsNullOrEmpty(editable))
                    {
                        // The header's Editable value becomes the base result.
                        ReadOnly = ReadOnly && System.Convert.ToBoolean(editable);
                    }
                    var Exclude = node.GetValue("Exclude");
                    // A true Exclude expression inverts it.
                    if (!string.IsNullOrEmpty(Exclude) && item.EvalExpression(Exclude))
                    {
                        ReadOnly = !ReadOnly;
                    }
                    if (item != null)
                    {
                        // The row's own Editable value for the column has the final word.
                        var editable2 = item.Node.SelectSingleNode(path).GetValue("Editable");
                        if (!string.IsNullOrEmpty(editable2))
                        {
                            ReadOnly = System.Convert.ToBoolean(editable2);
                        }
                    }
                }
            }
            return !ReadOnly;
            #endregion
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; converting back is not supported.
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// 字符串转换成数组
    /// </summary>
    public class StringToListConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToSafeString lets a missing value be split into an array instead of throwing; the
            // result is a string array, not a List.
            return value.ToSafeString().Split(';');
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a List<string> and appends ";" after every item. Example: ["a","b"] gives
            // "a;b;", which splits back into ["a","b",""]. A null list gives "".
            string result = "";
            List<string> list = (List<string>)value;
            if (list != null)
            {
                foreach (var item in list)
                {
                    result += item + ";";
                }
            }
            return result;
        }
    }

    public class TableControlModel : DataModel
    {
        public TableControlModel(string path)
            : base(path)
        {
        }

        object _content;
        public object Content
        {
            get
            {
                // The TableControl is built lazily on the first read, using this model's XPath and
                // a null group name, and is then reused until the setter replaces it.
                if (_content == null)
                {
                    _content = new TableControl(XPath, null);//为子窗体生成一个TableControl 传入XPath和空的GroupName
                }
                return _content;
            }
            set { SetProperty(ref _content, value); }
        }
    }
    public class StringToBooleanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToSafeBoolean turns the stored text into a bool for binding.
            return value.ToSafeBoolean();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Writes the bool back as its ToString text, "True" or "False".
            return value.ToString();
        }
    }

    public class TabItemModel : DataModel
    {
        string _header = string.Empty;
        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        object _content;
        /// <summary>
        /// Weak reference to the owning TabControlModel; Visible uses it to change the selection.
        /// </summary>
        private WeakReference _parent;

        public object Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        string _visibleExp;
        /// <summary>
        /// Last visibility seen by the Visible getter; starts true, so the first read that
        /// evaluates to false counts as a change.
        /// </summary>
        bool _visible = true;
        public TabItemModel(string path, string visibleExp, WeakReference parent)
            : base(path)
        {
            _visibleExp = visibleExp;
            _parent = parent;
        }

        public bool Visible
        {
            get
            {
                // Visibility is re-evaluated from the expression on every read; _visible only
                // detects the true-to-false change.
                var visible = EvalExpression(_visibleExp);
                if (_visible != visible && !visible)
                {
                    //如果设Visible属性从true到false则
                    var tabControl = (_parent.Target as TabControlModel);
                    // Selection is moved only when the hidden tab is the selected one. On that
                    // early return _visible is not updated, so later reads repeat this check.
                    var nextIndex = tabControl.Items.IndexOf(this);
                    if (tabControl.SelectedIndex != nextIndex) return visible;
                    // Prefers another visible tab with the same Header, otherwise any other
                    // visible tab. Reading p.Visible on other tabs runs their own version of this
                    // logic. If no tab qualifies, IndexOf(null) is -1 and SelectedIndex is set to
                    // -1.
                    var next = tabControl.Items.FirstOrDefault(p => p != this && p.Header.Equals(Header) && p.Visible);
                    if (next == null)
                    {
                        var node = Node;
                        next = tabControl.Items.FirstOrDefault(p => p != this && p.Visible);
                    }
                    tabControl.SelectedIndex = tabControl.Items.IndexOf(next);
                }
                _visible = visible;
                return visible;
            }
        }

        public string ErrorCount
        {
            get
            {
                // A missing or empty ErrorCount is shown as "0".
                string count = GetValue("ErrorCount", "ErrorCount").ToSafeString();
                if (string.IsNullOrEmpty(count))
                {
                    count = "0";
                }
                return count;
            }
        }
    }
    class BaseInfoListenModel : DataModel
    {
        WeakReference _parent;

        public BaseInfoListenModel(XmlNode node, WeakReference parent)
            : base(node)
        {
            // The handler is attached before Value is read for initialisation. _parent is assigned
            // only after that read, but the handler's work is queued to the dispatcher, so by the
            // time it runs _parent is set.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BaseInfoListenModel_PropertyChanged);
            var init = Value;//初始化
            _parent = parent;
        }

        private void BaseInfoListenModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // BeginInvoke defers the check onto the UI dispatcher, so the reload runs after the
            // current change has finished, not inside it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only the items named SyncEvaluation or 百分制监控 cause the parent tab control to
                // reload its data, and only while that parent is still alive.
                if (Name.Equals("SyncEvaluation") || Name.Equals("百分制监控"))
                {
                    if (_parent != null && _parent.Target is TabControlModel)
                    {
                        (_parent.Target as TabControlModel).ReadLoadData(true);
                    }
                }
            }));
        }

        public object Value
        {
            get
            {
                object value = null;
                // The Path value on this node names another data item, and Value reads and writes
                // that item; with no Path the getter returns null.
                var path = GetValue("Path").ToSafeString();
                if (!string.IsNullOrEmpty(path))
                {
                    value = GetValue(path, "Value");
                }
                return value;
            }
            set { SetValue(GetValue("Path").ToSafeString(), value); }
        }

        public string Name
        {
            // Name is read from this node's data and picks out the items whose changes trigger a
            // reload.
            get { return GetValue("Name").ToSafeString(); }
        }
    }
}
