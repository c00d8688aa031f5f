/*
 * Displays an XML-defined control as a combo box whose label, options, selected value, editability
 * and visibility come from a data model. The constructor creates a private Model from the path,
 * the control node and the read-only flag, and makes it the DataContext that the XAML binds to.
 * The Model reads and writes its selected value under an item name taken from the control's
 * Template. Writing an item that carries a ChangePara attribute also marks another node as changed
 * and due for reload.
 */
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Core.Controls.Common
{
	public partial class ComboxControl : UserControl
	{
		private Model model;
		public ComboxControl(string path, XmlNode control, bool readOnly)
			: base()
		{
			InitializeComponent();

			this.model = new Model(path, control, readOnly);
			this.DataContext = this.model;
		}

		private class Model : DataModel
		{
			public Model(string path, XmlNode control, bool readOnly)
				: base(path)
			{
				this.Control = control;
				// The Template splits into label text and item name; for "Size {%Width%}" Text1 is
				// "Size " and Name1 is "Width".
				Match match = Regex.Match(this.Control.GetValue("Template"), @"(.*)\{\%(.*)\%\}");
				this.Text1 = match.Groups[1].ToString();
				this.Name1 = match.Groups[2].ToString();
				this._visibleExp = control.GetValue("Visible");
				this._readOnly = readOnly;
			}
			private XmlNode Control { get; set; }

			private List<String> _enumeration;
			public List<String> Enumeration
			{
				get
				{
					List<string> enumeration = new List<string>();
					// Rebuilt on every read from the semicolon-separated Enums value; an empty
					// value gives an empty list.
					string enumList = new DataModel(this.Control).GetValue("Enums", "Enumeration", this).ToSafeString();
					if (!string.IsNullOrEmpty(enumList))
					{
						var arr = enumList.Split(';');
						enumeration.AddRange(arr);
					}
					// If the current value is not an option, it is reset to the first one; for
					// options "A;B" and value "C", Value1 becomes "A" and is written back.
					if (enumeration.Count > 0 && enumeration.IndexOf(this.Value1) < 0)
					{
						this.Value1 = enumeration[0];
					}
					this._enumeration = enumeration;
					return enumeration;
				}
				set
				{
					this.SetProperty(ref _enumeration, value);
				}
			}

			private String selectedDataItem;
			public String SelectedDataItem
			{
				get
				{
					return selectedDataItem = GetValue(this.Name1, "SelectedDataItem").ToString();
				}
				set
				{
					this.SetValue(this.Name1, value);
					this.SetProperty(ref selectedDataItem, value);
				}
			}

			private bool _readOnly;
			public bool ReadOnly
			{
				get
				{
					// The constructor flag wins; otherwise a missing or unparsable Editable value
					// counts as editable.
					if (_readOnly)
					{
						return true;
					}
					bool editable = true;
					if (!string.IsNullOrEmpty(this.Control.GetValue("Editable")))
					{
						try
						{
							editable = Convert.ToBoolean(this.Control.GetValue("Editable"));
						}
						catch (Exception)
						{
						}
					}
					return !editable;
				}
			}

			public bool Enabled
			{
				get
				{
					// Always the inverse of ReadOnly.
					if (_readOnly)
					{
						return false;
					}
					bool editable = true;
					if (!string.IsNullOrEmpty(this.Control.GetValue("Editable")))
					{
						try
						{
							editable = Convert.ToBoolean(this.Control.GetValue("Editable"));
						}
						catch (Exception)
						{
						}
					}
					return editable;
				}
			}

			private string _visibleExp { get; set; }
			private bool _visible;
			public new bool Visible
			{
				get
				{
					// The Visible expression is evaluated on every read.
					return this.EvalExpression(_visibleExp, "Visible");
				}
				set
				{
					this.SetProperty(ref _visible, value);
				}
			}
			private string _text1;
			public String Text1
			{
				get
				{
					return _text1;
				}
				set
				{
					this.SetProperty(ref _text1, value);
				}
			}
			private String Name1 { get; set; }
			private String _value1;
			public String Value1
			{
				get
				{
					// Re-read from the data model on every get, so the field holds the last value
					// read.
					return _value1 = GetValue(this.Name1, "Value1").ToString();
				}
				set
				{
					this.SetValue(this.Name1, value);
					this.SetProperty(ref _value1, value);
				}
			}
			public override void SetValue(string item, object value, bool isOverride = false)
			{
				base.SetValue(item, value, isOverride);
				// ChangePara holds a path to another node, whose IsReload and IsChanged are then
				// set to "True".
				if (((XmlElement)Node.SelectSingleNode(item)).HasAttribute("ChangePara"))
				{
					var changePara = Node.SelectSingleNode(item).GetValue("ChangePara");
					new DataModel(Node.SelectSingleNode(changePara)).SetValue("IsReload", true.ToString(), true);
					new DataModel(Node.SelectSingleNode(changePara)).SetValue("IsChanged", true.ToString(), true);
				}
			}
		}
	}
}
