/*
 * Defines a user control whose layout lives in its XAML. The code adds only a Label dependency
 * property, which defaults to the text "Label", and loads the markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework {
    public partial class NavTree : UserControl {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(NavTree), new PropertyMetadata("Label"));

        public NavTree() {
            this.InitializeComponent();
        }
 
        public string Label {
            get {
                return (string)this.GetValue(LabelProperty);
            }
            set {
                this.SetValue(LabelProperty, value);
            }
        }
    }
}
