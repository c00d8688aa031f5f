/*
 * Dialog window that reports whether the user confirmed. The OK and quit buttons set a private
 * flag and close, and the Closing handler copies that flag into DialogResult.
 */
using DALMELIO.Framework;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    public partial class StartUp : Window
    {
        private bool Result = false;
        public StartUp()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Result = true;
            this.Close();
        }
        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            this.Result = false;
            this.Close();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This runs on every close, so closing by any other means leaves Result at false.
            this.DialogResult = new bool?(this.Result);
        }

    }
}
