/*
 * Backs a control with two input boxes framed by three label fragments parsed from the control
 * node's Template. The Model binds Value1 and Value2 straight to the data items named in the
 * template under its path. Validation for both values goes through the base validate method via
 * the indexer. Tooltips come from the ToolTip1 and ToolTip2 attributes of the control node, and
 * editability comes from the constructor flag or the control's Editable attribute.
 */
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// 两个输入框控件
    /// </summary>
    public partial class TwoInputControl : UserControl
    {
        private Model model;

        public TwoInputControl(string path,XmlNode control,bool readOnly)
        {
            InitializeComponent();
            model = new Model(path,control,readOnly);
            this.DataContext = model;
        }

        class Model : DataModel
        {
            public Model(string path,XmlNode control,bool readOnly) : base(path)
            {
                Control = control;
                // With "Size {%W%} x {%H%} mm" the groups give Text1 "Size ", W, " x ", H and
                // Text3 " mm". Greedy groups push any earlier placeholders into Text1, and a
                // template with fewer than two placeholders leaves every text and name empty.
                var match = Regex.Match(control.GetValue("Template"), @"(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)");
                Text1 = match.Groups[1].ToString();
                Text2 = match.Groups[3].ToString();
                Text3 = match.Groups[5].ToString();
                _name1 = match.Groups[2].ToString();
                _name2 = match.Groups[4].ToString();
                _visibleExp = control.GetValue("Visible");
                this._readOnly = readOnly;
            }

            private XmlNode Control { get; set; }

            /// <summary>
            /// Only Value1 and Value2 are validated. Every other property name returns null, which
            /// reports no error.
            /// </summary>
            public override string this[string columnName]
            {
                get
                {
                    if (columnName.Equals("Value1"))
                    {
                        return validate(_name1,"Value1");
                    }
                    else if (columnName.Equals("Value2"))
                    {
                        return validate(_name2, "Value2");
                    }
                    return null;
                }
            }

            private bool _readOnly;
            /// <summary>
            /// The flag forces true. Otherwise an Editable value parsed by Convert.ToBoolean
            /// decides, and a missing or unparsable value is swallowed and leaves the boxes
            /// editable.
            /// </summary>
            public bool ReadOnly
            {
                get
                {
              
                    if (_readOnly)
                        return true;
                    bool result = true;
                    if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        try
                        {
                            result = Convert.ToBoolean(Control.GetValue("Editable"));

                        }
                        catch (Exception e)
                        {
                        }
                    }
                    return !result;
                }
            }


            private string _visibleExp;
            private bool _visible;
            public bool Visible
            {
                set { SetProperty(ref _visible, value); }
                get
                {
                    return this.EvalExpression(_visibleExp,"Visible");
                }
            }

            private string _text1;
            public string Text1
            {
                get { return _text1; }
                set { SetProperty(ref _text1, value); }
            }

            private string _text2;
            public string Text2
            {
                get { return _text2; }
                set { SetProperty(ref _text2, value); }
            }

            private string _text3;
            public string Text3
            {
                get { return _text3; }
                set { SetProperty(ref _text3, value); }
            }

            private string _name1;
            private string _value1;
            /// <summary>
            /// Nothing is cached between reads: each get re-reads the data item, and each set
            /// writes the item before notifying.
            /// </summary>
            public string Value1
            {
                get { return _value1=this.GetValue(_name1, "Value1").ToString(); }
                set { this.SetValue(_name1, value,false); SetProperty(ref _value1, value); }
            }

            private string _toolTip1;
            public string ToolTip1
            {
                // Read from the control node's ToolTip1 attribute on every get.
                get { return Control.GetValue("ToolTip1"); }
                set { this.SetValue(_name1, value,false); SetProperty(ref _toolTip1, value); }
            }

            private string _name2;
            private string _value2;
            public string Value2
            {
                get { return _value2 = this.GetValue(_name2,"Value2").ToString(); }
                set { this.SetValue(_name2, value,false); SetProperty(ref _value2, value); }
            }

            private string _toolTip2;
            public string ToolTip2
            {
                get { return Control.GetValue("ToolTip2"); }
                set { this.SetValue(_name2, value,false); SetProperty(ref _toolTip2, value); }
            }
        }
    }
}
