/*
 * Backs a radio-button control whose label and selected value come from XML. The control node
 * supplies a Template of the form text{%name%}, and the item of that name under the data path
 * holds the chosen value. The constructor parses the template once into Text1 and Name1, and it
 * reads ErrorMsg from the node of that name three levels above the control. After that, the
 * Model's getters re-read options, editability and visibility from XML on every access. Reading
 * Value1 also updates InfoVisible and the item's validation state, and writing it goes through the
 * SetValue override, which reloads each path in the item's ChangePara attribute.
 */
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Web.Script.Serialization;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// RadioControl.xaml 的交互逻辑
    /// </summary>
    public partial class RadioControl : UserControl
    {
        private Model model;

        public RadioControl(string path,XmlNode control,bool readOnly)
        {
            InitializeComponent();
            model = new Model(path, control,readOnly);
            this.DataContext = model;
        }

        class Model : DataModel
        {
            private string _infoVisible = "";
            private string _errorMsg = "";
            private string controlPath;

            public Model(string path, XmlNode control,bool readOnly) : base(path)
            {
                Control = control;
                // Groups are greedy, so for "Sex: {%Gender%}" Text1 is "Sex: " and Name1 is
                // "Gender". A template with no placeholder fails to match and leaves both empty.
                var match = Regex.Match(control.GetValue("Template"), @"(.*)\{\%(.*)\%\}");
                Text1 = match.Groups[1].ToString();
                Name1 = match.Groups[2].ToString();
                // controlPath addresses the bound data item itself. ReadOnly and Enabled look for
                // an Editable value there before falling back to the control node.
                controlPath = path + "/" + Name1;
                // The XPath climbs three levels from the control node and selects the child named
                // Name1. ErrorMsg is read only here, so later changes to that attribute do not
                // reach the view.
                ErrorMsg= Control.SelectSingleNode("../../../"+ Name1).GetValue("ErrorMsg");
                _visibleExp = control.GetValue("Visible");
                this._readOnly = readOnly;
            }

            private XmlNode Control { get; set; }

            private List<string> _enumeration;

            /// <summary>
            /// Rebuilt on every read from the control's Enums value, split on ';'. A trailing ';'
            /// yields a final empty option, and an empty value gives an empty list. Anything
            /// assigned through the setter is replaced on the next read.
            /// </summary>
            public List<string> Enumeration
            {
                get
                {
                    List<string> _enum = new List<string>();
                    string enums = new DataModel(Control).GetValue("Enums", "Enumeration", this).ToSafeString();
                    if (!String.IsNullOrEmpty(enums))
                    {
                        string[] arr = enums.Split(';');
                        _enum.AddRange(arr);
                    }
                    _enumeration = _enum;
                    return _enum;
                }
                set { SetProperty(ref _enumeration, value); }
            }

            private bool _readOnly;
            /// <summary>
            /// An instance-level readOnly flag yields true here; otherwise Editable on the data node
            /// takes precedence over Editable on the control node, and false is the default.
            /// </summary>
            public bool ReadOnly
            {
                get
                {
                    if (_readOnly)
                        return true;
                    bool result = false;
                    if (!string.IsNullOrEmpty(new DataModel(controlPath).GetValueAsString("Editable")))
                    {
                        result = !new DataModel(controlPath).GetValue("Editable", "ReadOnly", this)
                            .ToSafeBoolean(false);
                    }
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        result = !Control.GetValue("Editable").ToSafeBoolean(false);
                    }
                    return result;
                }
            }
            /// <summary>
            /// Walks the same three branches as ReadOnly and returns the opposite in each,
            /// including true when neither node has Editable. An unparsable Editable counts as
            /// false, meaning disabled.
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
                        result = new DataModel(controlPath).GetValue("Editable", "Enabled", this)
                            .ToSafeBoolean(false);
                    }
                    else if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
                    {
                        result = Control.GetValue("Editable").ToSafeBoolean(false);
                    }
                    return result;
                }
            }
            private string _visibleExp { get; set; }
            private bool _visible;
            /// <summary>
            /// The getter always evaluates the control's Visible expression. The setter only stores
            /// _visible and raises the change notification.
            /// </summary>
            public bool Visible
            {
                get{
                    return this.EvalExpression(_visibleExp,"Visible");
                }
                set { SetProperty(ref _visible, value); }
            }

            private string _text1;
            public string Text1
            {
                get { return _text1; }
                set { SetProperty(ref _text1, value); }
            }

            private string Name1 { get; set; }

            private string _value1;
            public string Value1
            {
                // Reading has side effects. An empty value sets InfoVisible to the non-collapsed
                // value. Any other value collapses it, marks the item Validated and resets its
                // parent's ErrorCount to 0, so picking an option clears the error state.
                get {
                    if (this.GetValue(Name1, "Value1").ToString() == "")
                    {
                        InfoVisible = "Visble";
                    }
                    else
                    {
                        InfoVisible = "Collapsed";
                        new DataModel(Control.SelectSingleNode("../../../" + Name1)).SetValue("Validated", "True");
                        new DataModel(Control.SelectSingleNode("../../../" + Name1).ParentNode).SetValue("ErrorCount", "0");
                    }

                    return _value1 = this.GetValue(Name1, "Value1").ToString();
                }
                set
                {
                    // The data is written before SetProperty, so the ChangePara reloads in the
                    // override below have run by the time listeners are notified.
                    this.SetValue(Name1, value, false);
                    SetProperty(ref _value1, value);
                }
            }

            public string InfoVisible
            {
                get { return _infoVisible; }
                set { SetProperty(ref _infoVisible, value); }
            }

            public string ErrorMsg
            {
                get { return _errorMsg; }
                set { SetProperty(ref _errorMsg, value); }
            }

            /// <summary>
            /// After the base write, this checks the child of Node named by item for a ChangePara
            /// attribute. Each ';'-separated path in it is reloaded through
            /// TabControlModel.ReadLoadData(true), and if the path resolves relative to Node, it is
            /// flagged IsReload and IsChanged with override set. For example, "A;B" reloads A and
            /// then B.
            /// </summary>
            public override void SetValue(string item, object value, bool isOverride = false)
            {
                base.SetValue(item, value, isOverride);
                if (Node.SelectSingleNode(item)!=null&&((XmlElement)Node.SelectSingleNode(item)).HasAttribute("ChangePara"))
                {

                    String paras = new DataModel(Node.SelectSingleNode(item)).GetValue("ChangePara").ToSafeString();
                    List<string> pathList = new List<string>();
                    // Empty paths, from an empty ChangePara or a trailing ';', are skipped.
                    var parap = paras.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var param in parap)
                    {
                        TabControlModel tabControlModel = new TabControlModel(param);
                        tabControlModel.ReadLoadData(true);
                        var paraNode = Node.SelectSingleNode(param);
                        if (paraNode != null)
                        {
                            new DataModel(paraNode).SetValue("IsReload", true.ToString(), true);
                            new DataModel(paraNode).SetValue("IsChanged", true.ToString(), true);
                        }
                    }
                }
            }
        }
    }
}
