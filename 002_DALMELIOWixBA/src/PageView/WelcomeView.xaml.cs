/*
 * Sets up the welcome page and binds it, after InitializeComponent, to an InstallModel built from
 * the shared root view model.
 */
using System.Windows.Controls;

namespace DALMELIO.WixBA.PageView
{
    /// <summary>
    /// WelcomeView.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView(RootViewModel root)
        {
            this.InitializeComponent();
            this.DataContext = new ViewModel.InstallModel(root);
        }
    }
}
