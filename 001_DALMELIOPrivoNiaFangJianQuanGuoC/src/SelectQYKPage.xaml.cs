using System.Windows;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// SelectQYKPageModel的窗口
    /// </summary>
    public partial class SelectQYKPage : Window
    {
        public SelectQYKPage()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which then returns true.
            this.DialogResult = true;
        }
    }
}
