/*
 * Placeholder view with no logic of its own, shown in a tab when there is no document to display.
 */
using System.Windows;
using System.Windows.Controls;
using static DALMELIO.Core.GEB7ServiceManager;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// BQEmpty.xaml 的交互逻辑
    /// </summary>
    public partial class BQEmpty : UserControl
    {
        public BQEmpty()
        {
            InitializeComponent();
        }
    }
}
