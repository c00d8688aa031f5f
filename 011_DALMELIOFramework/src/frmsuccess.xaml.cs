/*
 * Success dialog that shows the given text and closes when OK is clicked.
 */
using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// frmSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class frmSuccess : Window
    {
        public frmSuccess(string msg)
        {
            InitializeComponent();
            this.txt_Msg.Text = msg;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
