/*
 * A dialog window whose two buttons record an OK or quit choice and then close it; the closing
 * handler copies that choice into DialogResult, so closing it any other way gives false.
 */
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// StartUp.xaml 的交互逻辑
    /// </summary>
    public partial class StartUp : Window
    {
        bool Result = false;
        public StartUp()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            this.Close();
        }

        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            this.Close();
        }

        /// <summary>
        /// Setting DialogResult requires that the window was opened with ShowDialog.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = Result;
        }
    }
}
