/*
 * Shows one editable value between fixed text: the node's Template, such as "Total {%Amount%}
 * yuan", supplies the text before and after the value and the name of the data item. The private
 * Model is built after InitializeComponent so it can reach named parts of the control through a
 * weak reference. It sets border thickness, margin and height from the BorderThickness attribute
 * and the border type. Reads and writes of Value1 go through the DataModel item named in the
 * template, and writing an item whose node carries ChangePara reloads the rule chain it names.
 */
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DALMELIO.Core.Controls
{
	/// <summary>
	/// OneInputControl.xaml 的交互逻辑
	/// </summary>
	public partial class OneInputControl : UserControl
	{
		private Model model;
		public OneInputControl(string path, XmlNode control, bool readOnly, string borderType)
		{
			// Must run before the model is built, since the Solid and Point border cases look up
			// MyBorder and MyBorderBrush on this control.
			InitializeComponent();
			model = new Model(path, control, readOnly, new WeakReference(this), borderType);
			this.DataContext = model;
		}

		#region 内部类

		/// <summary>
		/// Holds one input's labels, value binding and border settings on top of a DataModel rooted
		/// at path.
		/// </summary>
		private class Model : DataModel
		{
			private WeakReference _parent;
			public Model(string path, XmlNode control, bool readOnly, WeakReference parent, string borderType)
				: base(path)
			{
				this._parent = parent;
				this.Control = control;
				string template = control.GetValue("Template");

				#region 边框厚度
				// Parses four numbers separated by spaces or by commas, e.g. "1,2,3,4" gives left
				// 1, top 2, right 3, bottom 4; other counts leave the thickness unset.
				string brdrThickness = control.GetValue("BorderThickness");
				if (!string.IsNullOrEmpty(brdrThickness))
				{
					if (brdrThickness.Trim().Contains(" "))
					{
						string[] arrayStr = brdrThickness.Split(' ');
						if (arrayStr.Length == 4)
						{
							this._borderThickness1 = new Thickness(arrayStr[0].ToDouble(), arrayStr[1].ToDouble(), arrayStr[2].ToDouble(), arrayStr[3].ToDouble());
						}
						else if (arrayStr.Length == 1)
						{
							this._borderThickness1 = new Thickness(arrayStr[0].ToDouble());
						}
					}
					else if (brdrThickness.Trim().Contains(","))
					{
						string[] arrayStr = brdrThickness.Split(',');
						if (arrayStr.Length == 4)
						{
							this._borderThickness1 = new Thickness(arrayStr[0].ToDouble(), arrayStr[1].ToDouble(), arrayStr[2].ToDouble(), arrayStr[3].ToDouble());
						}
						else if (arrayStr.Length == 1)
						{
							this._borderThickness1 = new Thickness(arrayStr[0].ToDouble());
						}
					}
				}
				#endregion

				// For "Total {%Amount%} yuan", Text1 is "Total ", the item name is "Amount" and
				// Text2 is " yuan"; without a {%...%} marker all three stay empty.
				Match match = Regex.Match(template, @"(.*)\{\%(.+?)\%\}(.*)");
				this.Text1 = match.Groups[1].ToString();
				this.Text2 = match.Groups[3].ToString();
				this._name1 = match.Groups[2].ToString();
				this._visibleExp = control.GetValue("Visible");
				this._readOnly = readOnly;

				#region 边框
				if (string.IsNullOrEmpty(borderType))
					borderType = "None";
				// Solid forces a 1-unit gray border. Point keeps the parsed thickness but paints
				// the MyBorderBrush resource. None removes the border and lets the height size to
				// content. Other values keep the parsed thickness with zero margin and height.
				switch (borderType)
				{
					case "Solid":
						this._borderMargin = new Thickness(0, 0, 15, 0);
						this._borderHeight = 48;
						this._borderThickness1 = new Thickness(1.0);

						Border myBordr = ((_parent.Target as UserControl).FindName("MyBorder") as Border);
						myBordr.BorderBrush = new SolidColorBrush(Color.FromRgb(217, 217, 217));
						break;

					case "Point":
						this._borderMargin = new Thickness(0, 0, 15, 0);
						this._borderHeight = 48;

						DrawingBrush drawBrush = (_parent.Target as UserControl).FindResource("MyBorderBrush") as DrawingBrush;
						Border myBorder = ((_parent.Target as UserControl).FindName("MyBorder") as Border);
						myBorder.BorderBrush = drawBrush;
						break;

					case "None":
						this._borderHeight = double.NaN;
						this._borderThickness1 = new Thickness(0);
						this._borderMargin = new Thickness(0);
						break;

					default:
						break;
				}
				#endregion

				// Maps specific expression-evaluator error texts returned for an item to 0, so the
				// field shows a number instead.
				this.AfterGetValue += (string item, ref object value, ref bool handler) =>
				{
					if (value.ToSafeString().Equals("非数字") || value.ToSafeString().Equals("Unknown Operator: \"*\"") || value.ToSafeString().Equals("Unknown Operator: \"-\""))
						value = 0;
				};
			}

			private XmlNode Control { get; set; }

			/// <summary>
			/// Validation hook: only Value1 is checked, against the template's item; every other
			/// column reports no error.
			/// </summary>
			public override string this[string columnName]
			{
				get
				{
					if (columnName.Equals("Value1"))
					{
						return this.validate(this._name1, "Value1");
					}

					return null;
				}
			}

			public bool ReadOnly
			{
				get
				{
					// The constructor flag wins. Otherwise the Editable attribute decides, and an
					// unparseable value keeps the field editable, e.g. "False" makes it read-only.
					if (this._readOnly)
						return true;

					var editable = true;
					if (!string.IsNullOrEmpty(Control.GetValue("Editable")))
					{
						try
						{
							editable = Convert.ToBoolean(Control.GetValue("Editable"));
						}
						catch (Exception)
						{

						}
					}
					return !editable;
				}
			}

			private string _visibleExp { get; set; }

			public bool Visible
			{
				get
				{
					// Re-evaluates the Visible attribute expression on every read.
					return this.EvalExpression(this._visibleExp, "Visible");
				}

				set
				{
					this.SetProperty(ref this._visible, value);
				}
			}

			public string Text1
			{
				get
				{
					return this._text1;
				}

				set
				{
					this.SetProperty(ref this._text1, value);
				}
			}

			public string Text2
			{
				get
				{
					return this._text2;
				}

				set
				{
					this.SetProperty(ref this._text2, value);
				}
			}

			public string Value1
			{
				get
				{
					// Reads through the data model each time and caches the text in _value1.
					return this._value1 = this.GetValue(this._name1, "Value1").ToString();
				}

				set
				{
					// Writes the data item before updating _value1; the getter always reads the
					// data item, not the cached field.
					this.SetValue(this._name1, value);
					this.SetProperty(ref this._value1, value);
				}
			}

			#region 添加边框厚度

			public Thickness BorderThickness1
			{
				get
				{
					return this._borderThickness1;
				}

				set
				{
					this.SetValue(this._name1, value);
					this.SetProperty(ref this._borderThickness1, value);
				}
			}

			#endregion

			#region 添加边框高度

			public double BorderHeight
			{
				get
				{
					return this._borderHeight;
				}

				set
				{
					this.SetValue(this._name1, value);
					this.SetProperty(ref this._borderHeight, value);
				}
			}

			#endregion

			#region 添加边框边缘

			public Thickness BorderMargin
			{
				get
				{
					return this._borderMargin;
				}

				set
				{
					this.SetValue(this._name1, value);
					this.SetProperty(ref this._borderMargin, value);
				}
			}

			#endregion

			#region Properties
			private bool _readOnly;
			private bool _visible;
			private string _text1;
			private string _text2;
			private string _name1;
			private string _value1;

			#region 边框属性

			private Thickness _borderThickness1;
			private double _borderHeight;
			private Thickness _borderMargin;
			#endregion

			#endregion

			/// <summary>
			/// 如果item对应节点上有ChangePara属性，系统自动执行对应的规则链表达式
			/// </summary>
			/// <param name="item"></param>
			/// <param name="value"></param>
			public override void SetValue(string item, object value, bool isOverride = false)
			{
				base.SetValue(item, value, isOverride);

				// The item is resolved as an XPath under Node. When that element has a ChangePara
				// attribute, its value seeds a new TabControlModel whose data is reloaded.
				var node = this.Node.SelectSingleNode(item);
				if (this.Node.SelectSingleNode(item) != null && ((XmlElement)node).HasAttribute("ChangePara"))
				{
					var model = new TabControlModel(new DataModel(this.Node.SelectSingleNode(item)).GetValue("ChangePara").ToSafeString());
					model.ReadLoadData(true);
				}
			}
		}
		#endregion

	}

}
