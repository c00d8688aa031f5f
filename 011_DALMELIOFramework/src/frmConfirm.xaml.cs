/*
 * Modal confirmation dialog that shows a message. DialogResult is true only when OK was clicked,
 * and false for Cancel or any other way of closing. It must be opened with ShowDialog, because WPF
 * throws when DialogResult is set on a window that was not shown modally.
 */
using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// frmConfirm.xaml 的交互逻辑
    /// </summary>
    public partial class frmConfirm : Window
    {
        public frmConfirm(string msg)
        {
            InitializeComponent();
            txt_Msg.Text = msg;
        }

        /// <summary>
        /// 确认按钮的返回值
        /// </summary>
        private bool Result = false;
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so that the Closing handler copies it into DialogResult.
            Result = true;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗体关闭时无论如何都返回一个值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.DialogResult = Result;
        }
    }
}
