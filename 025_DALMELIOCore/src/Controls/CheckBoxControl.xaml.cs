/*
 * Presents a group of check boxes bound to XML data. The private Model reads the control
 * definition's Item nodes and builds one CheckItem for each item that has a non-empty Template.
 * Each CheckItem reads and writes its own value under the data node named by the control's
 * Template. When a CheckItem is asked about the Value1 column, it counts the checked child nodes
 * against MinSelectCnt and MaxSelectCnt and pushes the error state and message back into its
 * parent Model. The Model also decides ReadOnly, Enabled and Visible, and after a write it may
 * reload and flag another data path named by a ChangePara attribute.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using System.Text.RegularExpressions;

namespace DALMELIO.Core.Controls
{
	/// <summary>
	/// CheckBoxControl.xaml 的交互逻辑
	/// </summary>
	public partial class CheckBoxControl : UserControl
	{
        private Model model;
        public CheckBoxControl(string path, XmlNode control, bool readOnly)
        {
            InitializeComponent();
            model = new Model(path, control, readOnly);
            this.DataContext = model;
        }
        /// <summary>
        /// One check box entry, built on the Model's path joined with the Template. That is the
        /// same node the Model reads every option's value from, and Name1 picks this option's value
        /// inside it.
        /// </summary>
        private class CheckItem : DataModel
        {
            /// <summary>
            /// Held weakly so the item does not keep the Model alive. If the Model has been
            /// collected, Target is null and the indexer skips validation.
            /// </summary>
            private WeakReference _parent;
            public CheckItem(WeakReference parent, string path = null)
                : base(path)
            {
                _parent = parent;
            }

            private string _value1;
            /// <summary>
            /// The getter re-reads the value under Name1 on every access and caches it in _value1.
            /// The setter writes through to the data before raising the change, so Name1 must
            /// already be set.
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

            private string _name1;
            public string Name1
            {
                get
                {
                    return _name1;
                }
                set
                {
                    SetProperty(ref _name1, value);
                }
            }

            /// <summary>
            /// Runs the selection-count check whenever the Value1 column is queried and always
            /// returns null, so errors reach the view only through the parent's ErrorTextVisible
            /// and ErrorText. Example: with MinSelectCnt 1 and MaxSelectCnt 2, three child nodes of
            /// which two read as true give a count of 2. That is inside the range, so
            /// ErrorTextVisible becomes false and Validated is written as its negation.
            /// </summary>
            public override string this[string columnName]
            {
                get
                {
                    if (columnName.Equals("Value1") && _parent.Target is CheckBoxControl.Model)
                    {
                        int maxSelectCount = GetValueAsInt("MaxSelectCnt");
                        int minSelectCount = GetValueAsInt("MinSelectCnt");
                        int currentSelectCount = 0;

                        // Every child of the group node is counted, and a box counts as checked
                        // when its own text reads as boolean true.
                        foreach (object item in Node.ChildNodes)
                        {
                            DataModel checkItem = new DataModel(item as XmlNode);
                            if(checkItem.GetValueAsBoolean(".") == true)
                            {
                                currentSelectCount++;
                            }

                        }
                        // Both bounds are inclusive: a count equal to MinSelectCnt or MaxSelectCnt
                        // is accepted.
                        if (currentSelectCount > maxSelectCount || currentSelectCount < minSelectCount)
                        {
                            ((CheckBoxControl.Model)_parent.Target).ErrorTextVisible = true;
                        }
                        else
                        {
                            ((CheckBoxControl.Model)_parent.Target).ErrorTextVisible = false;
                        }
                        (Node as XmlElement).SetAttribute("Validated", (!((CheckBoxControl.Model)_parent.Target).ErrorTextVisible).ToSafeString());
                        ((CheckBoxControl.Model)_parent.Target).ErrorText = GetValueAsString("ErrorMsg", "Value1");
                        ((CheckBoxControl.Model)_parent.Target).SetValue("ErrorCount", 0, true);
                    }
                    return null;
                }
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

            public override void SetValue(string item, object value, bool isOverride = false)
            {
                base.SetValue(item, value, isOverride);

            }
        }

		/// <summary>
		/// View model of the whole group; it is the DataContext and the parent that each CheckItem
		/// reports validation into.
		/// </summary>
		private class Model : DataModel
		{
            private string controlPath;
            private string template;

            private string _errorTextVisibleExp;

            /// <summary>
            /// Keeps the raw path as controlPath and the control's Template text. The Template
            /// serves both as an XPath under Node and as a path suffix for each CheckItem.
            /// </summary>
            public Model(string path, XmlNode control, bool readOnly) : base(path)
			{
                Control = control;
                template = Control.GetValue("Template");
                Regex reg = new Regex(@"(.*)\{\%(.*)\%\}");
                var match = reg.Match(template);
                controlPath = path;
                _visibleExp = Control.GetValue("Visible");
                _errorTextVisibleExp = GetValueAsString("Validated");
                _readOnly = readOnly;
            }

            private XmlNode Control { get; set; }

            private string _errorText = "错误信息显示";
            public string ErrorText
            {
                get
                {
                    return _errorText;
                }
                set
                {
                    SetProperty(ref _errorText, value);
                }
            }

            /// <summary>
            /// The Value1 column is checked through the base validate with the kind CheckBox; every
            /// other column reports no error.
            /// </summary>
            public override string this[string columnName]
            {
                get
                {
                    if (columnName.Equals("Value1"))
                    {
                        return validate("CheckBox", "Value1");
                    }
                    return null;
                }
            }

            private bool _errorTextVisible;
            public bool ErrorTextVisible
            {
                get
                {
                    return _errorTextVisible;
                }
                set
                {
                    SetProperty(ref _errorTextVisible, value);
                }
            }

            private List<CheckItem> _enumerationCheckItems;
            /// <summary>
            /// Rebuilt from the control definition on every read, so it follows the current data.
            /// The previous list is emptied first, and a list stored by the setter is replaced on
            /// the next read.
            /// </summary>
            public List<CheckItem> EnumerationCheckItems
            {
                get
                {
                    if (_enumerationCheckItems != null && _enumerationCheckItems.Count > 0)
                    {
                        _enumerationCheckItems.Clear();
                    }
                    List<CheckItem> list = new List<CheckItem>();
                    XmlNodeList checkItems = Control.SelectNodes("Item");
                    foreach (XmlNode item in checkItems)
                    {
                        var textTemplate = new DataModel(item).GetValue("Template").ToSafeString();
                        var path = new DataModel(item).GetValue("Path").ToSafeString();
                        // Each option's value is read at the option's Path under the Template
                        // node. For example, an Item with Template A and Path opt1 yields a
                        // CheckItem labelled A whose value comes from opt1 under that node.
                        var value = new DataModel(Node.SelectSingleNode(template)).GetValueAsString(path);
                        // Items without a Template get no check box.
                        if (!string.IsNullOrEmpty(textTemplate))
                        {
                            CheckItem CheckableItem = new CheckItem(new WeakReference(this), controlPath + "/" + template);
                            // Name1 is assigned before Value1 because the Value1 setter writes the
                            // value under Name1.
                            CheckableItem.Name1 = path;
                            CheckableItem.Text1 = textTemplate;
                            CheckableItem.Value1 = value;
                            list.Add(CheckableItem);
                        }
                    }
                    _enumerationCheckItems = list;
                    return list;
                }
                set
                {
                    SetProperty(ref _enumerationCheckItems, value);
                }
            }

            private bool _readOnly = false;
            public bool ReadOnly
            {
                get
                {
                    // Being opened read-only makes this return true before any "Editable" rule is
                    // consulted.
                    if (_readOnly)
                        return true;

                    bool result = false;

                    // A data-level "Editable" value takes precedence over the control
                    // definition's; with neither, the result is false.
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
            /// Mirror of ReadOnly without the negation. Opening read-only gives false; otherwise
            /// the data-level Editable value wins over the control's, and with neither the control
            /// is enabled.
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
            /// The getter evaluates the stored Visible expression on each read.
            /// </summary>
            public bool Visible
            {
                get
                {
                    return EvalExpression(_visibleExp);
                }
                set { SetProperty(ref _visible, value); }
            }

            /// <summary>
            /// After the base write, a ChangePara attribute on the written node names one path to
            /// refresh. That path is reloaded through TabControlModel and, if it exists under Node,
            /// marked IsReload and IsChanged. An empty attribute ends the call right after the
            /// write.
            /// </summary>
            public override void SetValue(string item, object value, bool isOverride = false)
            {
                base.SetValue(item, value, isOverride);
                if (Node.SelectSingleNode(item) != null
                    && (Node.SelectSingleNode(item) as XmlElement).HasAttribute("ChangePara"))
                {
                    string reloadPath = new DataModel(Node.SelectSingleNode(item)).GetValue("ChangePara").ToSafeString();
                    if (string.IsNullOrEmpty(reloadPath))
                        return;
                    TabControlModel tableModel = new TabControlModel(reloadPath);
                    tableModel.ReadLoadData(true);
                    var campareNode = Node.SelectSingleNode(reloadPath);
                    if (campareNode != null)
                    {
                        new DataModel(campareNode).SetValue("IsReload", Boolean.TrueString, true);
                        //重新加载窗体的时候 不加载 isChanged为ture的表单
                        new DataModel(campareNode).SetValue("IsChanged", Boolean.TrueString, true);
                    }
                }
            }
        }
    }
}
