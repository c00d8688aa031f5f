using System.Windows;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// CreditInfoPageModel的窗口
    /// </summary>
    public partial class CreditInfoPage : Window
    {
        /// <summary>
        /// The window only loads its XAML and has no other logic.
        /// </summary>
        public CreditInfoPage()
        {
            InitializeComponent();
        }
    }
}
