/*
 * Presents one radio group bound to a single XML value. The control definition's Template is split
 * into a label and a data name, the options come from the semicolon-separated Enums setting, and
 * the selected option is read from and written to the data under that name. ReadOnly, Enabled and
 * Visible are decided from the control definition and the data. Writing a value may, through the
 * written node's ChangePara attribute, either set a flag on another path or reload and mark one or
 * more paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.Text.RegularExpressions;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;

namespace DALMELIO.Core.Controls
{
	/// <summary>
	/// VerticalRadioControl.xaml 的交互逻辑
	/// </summary>
	public partial class VerticalRadioControl : UserControl
	{
        private Model model;
        public VerticalRadioControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            model = new Model(path, control, readOnly);
            this.DataContext = model;
        }
        private class Model : DataModel
        {
            private string controlPath;
            public Model(string path, XmlNode control, bool readOnly) : base(path)
            {
                Control = control;
                // The greedy pattern splits the Template at its last {% %} pair. For
                // Label{%Field%}, Text1 is Label and Name1 is Field, so controlPath ends in
                // /Field. For A{%x%}B{%y%}, Text1 is A{%x%}B and Name1 is y, and with no
                // placeholder both groups are empty strings.
                Regex reg = new Regex(@"(.*)\{\%(.*)\%\}");
                var match = reg.Match(Control.GetValue("Template"));
                Text1 = match.Groups[1].ToString();
                Name1 = match.Groups[2].ToString();
                controlPath = path + "/" + Name1;
                _visibleExp = Control.GetValue("Visible");
                _readOnly = readOnly;
            }

            private XmlNode Control { get; set; }

            private List<string> _enumeration;
            /// <summary>
            /// Rebuilt on every read from the Enums value split on semicolons. Reading it also
            /// repairs the selection: with Enums Yes;No and a stored value of Maybe, Value1, and so
            /// the data, becomes Yes.
            /// </summary>
            public List<string> Enumeration
            {
                get
                {
                    List<string> list = new List<string>();
                    string enumStr = new DataModel(Control).GetValue("Enums", "Enumeration", this).ToSafeString();
                    if (!string.IsNullOrEmpty(enumStr))
                    {
                        string[] array = enumStr.Split(';');
                        list.AddRange(array);
                    }
                    if (list.IndexOf(Value1) < 0)
                    {
                        Value1 = list[0];
                    }
                    _enumeration = list;
                    return list;
                }
                set
                {
                    SetProperty(ref _enumeration, value);
                }
            }

            private bool _readOnly = false;
            public bool ReadOnly
            {
                get
                {
                    // Read-only mode wins before any "Editable" rule; otherwise data-level
                    // "Editable" beats the control's, and the default is false.
                    if (_readOnly)
                        return true;

                    bool result = false;

                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable")))
                    {
                        result = !new DataModel(controlPath).GetValue("Editable", "ReadOnly", this).ToSafeBoolean();
                    }
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                        result = !Control.GetValue("Editable").ToSafeBoolean();
                    return result;
                }
            }


            /// <summary>
            /// Same precedence as ReadOnly without the negation, and with no Editable value the
            /// default is true, so an unconfigured control is enabled.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    if (_readOnly)
                        return false;

                    bool result = true;

                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable")))
                    {
                        result = new DataModel(controlPath).GetValue("Editable", "Enabled", this).ToSafeBoolean();
                    }
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                        result = Control.GetValue("Editable").ToSafeBoolean();
                    return result;
                }
            }

            private string _visibleExp { get; set; }
            private bool _visible;
            /// <summary>
            /// Re-evaluated from the stored Visible expression on every read.
            /// </summary>
            public bool Visible
            {
                get
                {
                    return EvalExpression(_visibleExp);
                }
                set { SetProperty(ref _visible, value); }
            }

            private string _text1;
            public string Text1
            {
                get
                {
                    return _text1;
                }
                set
                {
                    SetProperty(ref _text1, value);
                }
            }

            private string Name1 { get; set; }

            private string _value1;
            /// <summary>
            /// Reads and writes the data under Name1, the placeholder taken from the Template. The
            /// getter refreshes the cached field on each read, and the setter writes to the data
            /// before raising the change.
            /// </summary>
            public string Value1
            {
                get
                {
                    return _value1 = GetValue(Name1).ToString();
                }
                set
                {
                    this.SetValue(Name1, value);
                    SetProperty(ref _value1, value);
                }
            }


            /// <summary>
            /// After the base write, a ChangePara attribute on the written node decides what else
            /// changes.
            /// </summary>
            public override void SetValue(string item, object value, bool isOverride = false)
            {
                base.SetValue(item, value, isOverride);
                if (Node.SelectSingleNode(item) != null
                    && (Node.SelectSingleNode(item) as XmlElement).HasAttribute("ChangePara"))
                {
                    string ChangePara = new DataModel(Node.SelectSingleNode(item)).GetValue("ChangePara").ToSafeString();
                    // A value of the form path@item sets item to True under that path and skips
                    // any reload. For a/b@IsReload, the node at a/b gets IsReload set to True, and
                    // only the first two pieces of the split are used.
                    if (ChangePara.Contains("@"))
                    {
                        string[] strings = ChangePara.Split('@');
                        new DataModel(strings[0]).SetValue(strings[1], "True", true);
                        return;
                    }
                    // Otherwise each semicolon-separated path is reloaded and flagged so changed
                    // data is kept; empty paths are skipped.
                    foreach (var item1 in ChangePara.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        TabControlModel tableModel = new TabControlModel(item1);
                        tableModel.ReadLoadData(true);
                        var node = Node.SelectSingleNode(item1);
                        if (node != null)
                        {
                            new DataModel(node).SetValue("IsReload", Boolean.TrueString, true);
                            //重新加载窗体的时候 不加载 isChanged为ture的表单
                            new DataModel(node).SetValue("IsChanged", Boolean.TrueString, true);
                        }
                    }
                }
            }
        }
    }
}
