/*
 * Code-behind for a progress user control whose content is defined in its XAML.
 */
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// ProgressBarWin.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBarWin : UserControl
    {
        public ProgressBarWin()
        {
            InitializeComponent();
        }
    }
    
}
