using System.Windows;
using System.Windows.Controls;
using DALMELIO.Framework;

namespace DALMELIO.Framework
{
    /// <summary>
    /// IssuancePage.xaml 的交互逻辑
    /// </summary>
    public partial class IssuancePage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The constructor only loads the XAML; the page binds its IssuancePageModel.
        /// </summary>
        public IssuancePage()
        {
            InitializeComponent();
        }
    }
}
