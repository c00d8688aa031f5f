/*
 * Backs a plain text label. The control node's Template is shown verbatim as Text1, while the
 * Model re-evaluates the Visible expression and reads the Foreground attribute on every get.
 */
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// TextControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextControl : UserControl
    {
        private Model model;

        public TextControl(string path,XmlNode control)
        {
            InitializeComponent();
            model = new Model(path,control);
            this.DataContext = model;
        }

        class Model : DataModel
        {
            private string _visibleExp;
            public Model(string path,XmlNode control) : base(path)
            {
                Control = control;
                var text = control.GetValue("Template");
                // Unlike the input controls, the whole Template becomes the label, including any
                // {%...%} text.
                Text1 = text;
                _visibleExp = control.GetValue("Visible");
            }

            private XmlNode Control { get; set; }

            public bool Visible
            {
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

            private string _foreground1;

            /// <summary>
            /// Returns the control's Foreground attribute whenever it exists, even if it is empty,
            /// and "Black" otherwise. The value stored by the setter is never read by the getter.
            /// </summary>
            public string Foreground1
            {
                get
                {
                    if ((Control as XmlElement).HasAttribute("Foreground"))
                    {
                        return Control.GetValue("Foreground");
                    }
                    return "Black";
                }
                set { SetProperty(ref _foreground1, value); }
            }
        }
    }
}
