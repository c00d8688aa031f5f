/*
 * Code-behind for the main page: it builds the XAML content and marks the workbench service as
 * initialized once the page has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ServiceManager.WorkBenchService.IsInit = true;
        }
    }
}
