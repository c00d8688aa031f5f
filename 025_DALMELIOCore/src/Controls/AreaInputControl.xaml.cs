/*
 * Backs a labelled value field whose value, editability, requirement and visibility are read from
 * and written to a data model at a path, configured by an XML control node. The control builds a
 * private Model and uses it as its DataContext for binding. The Model derives the field name and
 * label from the node's attributes and swaps three specific value texts for 0 when values are
 * read.
 */
using System;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// AreaInputControl.xaml 的交互逻辑
    /// </summary>
    public partial class AreaInputControl : UserControl
    {
        private Model model;

        public AreaInputControl(string path, XmlNode control,bool readOnly)
        {
            this.InitializeComponent();
            this.model = new Model(path, control,readOnly);
            this.DataContext = model;
        }

        private class Model : DataModel
        {
            string controlPath;
            bool _readOnly;

            public Model(string path, XmlNode control,bool readOnly):base(path)
            {
                this.Control = control;
                var template = control.GetValue("Template");
                // The field name comes from the Path attribute, falling back to Template; for
                // example, an empty Path with Template "面积" under path "Root/Area" gives the name
                // "面积", controlPath "Root/Area/面积" and the label "面积：".
                _name1 = control.GetValue("Path");
                if (string.IsNullOrEmpty(_name1))
                    _name1 = template;
                controlPath = path + "/" + _name1;

                Text1 = template + "：";
                _visibleExp = control.GetValue("Visible");
                _readOnly = readOnly;

                // Registered once per model. Whenever a read value's text equals one of these
                // three strings, it is replaced by 0 before it is returned.
                AfterGetValue += (string item, ref object value, ref bool handler) =>
                {
                    if (value.ToSafeString().Equals("非数字") || value.ToSafeString().Equals("Unknown Operator: \"*\"") || value.ToSafeString().Equals("Unknown Operator: \"-\""))
                    {
                        value = 0;
                    }
                };
            }

            private XmlNode Control { get; set; }

            public override string this[string columnName]
            {
                get
                {
                    // Only Value1 is validated against the field name; every other column reports
                    // no error.
                    if (columnName.Equals("Value1"))
                        return validate(_name1, columnName);
                    return null;
                }
            }

            public bool ReadOnly
            {
                get
                {
                    // A read-only flag from the constructor overrides all configuration. Otherwise
                    // an Editable value from the data model takes precedence over the node's
                    // Editable attribute, and the field is editable when neither is set.
                    if (_readOnly) return true;
                    var editable = true;
                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable")))
                    {
                        editable = new DataModel(controlPath).GetValue("Editable", "ReadOnly", this).ToSafeBoolean(false);
                    }
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        editable = Control.GetValue("Editable").ToSafeBoolean(false);
                    }
                    return !editable;
                }
            }

            public bool Required
            {
                get
                {
                    var target = this.Node.SelectSingleNode(_name1) as XmlElement;

                    return target.GetValueAsBoolean("Required");
                }
            }

            private string _visibleExp { get; set; }
            private bool _visible;
            public bool Visible
            {
                get
                {
                    // The getter re-evaluates the stored Visible expression on every read.
                    return EvalExpression(_visibleExp, "Visible");
                }
                set
                {
                    SetProperty(ref _visible, value);
                }
            }

            private string _text1;

            /// <summary>
            /// 标题
            /// </summary>
            public string Text1
            {
                get { return _text1; }
                set
                {
                    SetProperty(ref _text1, value);
                }
            }

            private string _name1;

            /// <summary>
            /// 值
            /// </summary>
            private string _value1;

            public string Value1
            {
                get
                {

                    // Reads through GetValue, so the AfterGetValue substitution applies, and
                    // caches the text in _value1.
                    var _value = GetValue(_name1, "Value1");
                    _value1 = _value.ToString();
                    return _value1;
                }
                set
                {
                    // The value is written to the data model first; SetProperty then updates the
                    // cached text.
                    SetValue(_name1, value);
                    SetProperty(ref _value1, value);
                }
            }
        }
    }
}
