/*
 * Code-behind for a user control whose whole content comes from its XAML; it only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// MessageBackground.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBackground : UserControl
    {
        public MessageBackground()
        {
            InitializeComponent();
        }
    }
}
