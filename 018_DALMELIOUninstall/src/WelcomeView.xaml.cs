using System.Windows.Controls;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// First page: the module tree to tick (the window's RootViewModel.Pkgs) and the uninstall button.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            this.InitializeComponent();
        }
    }
}
