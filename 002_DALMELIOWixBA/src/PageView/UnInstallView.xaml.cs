using System.Windows;
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace DALMELIO.WixBA.PageView
{
    /// <summary>
    /// Uninstall page: plans the removal of the installed bundle.
    /// </summary>
    public partial class UnInstallView : UserControl
    {
        public UnInstallView(RootViewModel root)
        {
            this.InitializeComponent();
            this.DataContext = root.Welcome.DataContext;
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            WixBA.Plan(LaunchAction.Uninstall);
        }
    }
}
