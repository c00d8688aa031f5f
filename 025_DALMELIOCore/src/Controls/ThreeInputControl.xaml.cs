/*
 * Backs a control that shows three input boxes between four label fragments, all taken from one
 * Template string on the control node. The constructor splits the template into the fragments
 * Text1 to Text4 and the data item names _name1 to _name3. Each Value property then reads and
 * writes its item under the model's path directly, with nothing cached between reads. The indexer
 * routes validation for the three values to the base validate method, and ReadOnly is decided by
 * the instance flag and the control node's Editable attribute.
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
    /// 三个输入框控件
    /// </summary>
    public partial class ThreeInputControl : UserControl
    {
        private Model model;

        public ThreeInputControl(string path,XmlNode control,bool readOnly)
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
                // For "From {%A%} to {%B%} by {%C%} cm" the groups give Text1 "From ", A, " to ",
                // B, " by ", C and Text4 " cm". Because every (.*) is greedy, extra placeholders
                // stay inside Text1. A template with fewer than three placeholders fails to match,
                // leaving every text and name empty.
                var match = Regex.Match(control.GetValue("Template"), @"(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)\{\%(.*)\%\}(.*)");
                Text1 = match.Groups[1].ToString();
                Text2 = match.Groups[3].ToString();
                Text3 = match.Groups[5].ToString();
                Text4 = match.Groups[7].ToString();
                _name1 = match.Groups[2].ToString();
                _name2 = match.Groups[4].ToString();
                _name3 = match.Groups[6].ToString();
                _visibleExp = control.GetValue("Visible");
                this._readOnly = readOnly;
            }

            private XmlNode Control { get; set; }

            /// <summary>
            /// Validation lookup by bound property name. Value1 to Value3 are checked against their
            /// data items through validate, and any other name returns null, which means no error.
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
                    else if (columnName.Equals("Value3"))
                    {
                        return validate(_name3, "Value3");
                    }
                    return null;
                }
            }

            private bool _readOnly;
            /// <summary>
            /// The instance flag wins. Otherwise Editable is parsed with Convert.ToBoolean, which
            /// accepts True or False in any letter case. A missing, empty or unparsable value
            /// leaves result true, so the field stays editable.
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

            private string _visibleExp { get; set; }
            private bool _visible;
            public bool Visible
            {
                set { SetProperty(ref _visible, value); }
                get
                {
                    return this.EvalExpression(_visibleExp, "Visible");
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

            private string _text4;
            public string Text4
            {
                get { return _text4; }
                set { SetProperty(ref _text4, value); }
            }

            private string _name1;
            private string _value1;
            private string _name2;
            private string _value2;
            private string _name3;
            private string _value3;

            /// <summary>
            /// Each read returns the current data value, so _value1 only mirrors it. A write goes
            /// to the data item first and then raises the change through SetProperty.
            /// </summary>
            public string Value1
            {
                get { return _value1=this.GetValue(_name1, "Value1").ToString(); }
                set { this.SetValue(_name1, value,false); SetProperty(ref _value1, value); }
            }

            public string Value2
            {
                get { return _value2 = this.GetValue(_name2,"Value2").ToString(); }
                set { this.SetValue(_name2, value,false); SetProperty(ref _value2, value); }
            }

            public string Value3
            {
                get { return _value3 = this.GetValue(_name3, "Value3").ToString(); }
                set { this.SetValue(_name3, value,false); SetProperty(ref _value3, value); }
            }
        }
    }
}
