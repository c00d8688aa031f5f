/*
 * Defines a user control entirely by its XAML; the constructor only loads that markup.
 */
using System.Windows.Controls;

namespace DALMELIO.Framework {
    /// <summary>
    /// NavTreeItem.xaml 的交互逻辑
    /// </summary>
    public partial class NavTreeItem : UserControl {
        public NavTreeItem() {
            this.InitializeComponent();
        }
    }
}
