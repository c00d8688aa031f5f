/*
 * Main viewer page that builds its XAML-defined UI and marks the workbench service as initialised
 * when its loaded handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// ViewerMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class ViewerMainPage : UserControl
    {

        public ViewerMainPage()
        {
            InitializeComponent();
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ServiceManager.WorkBenchService.IsInit = true;
        }
    }
}
