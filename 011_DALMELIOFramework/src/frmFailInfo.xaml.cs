/*
 * Message dialog that shows the given text and closes when OK is clicked.
 */
using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// frmFailInfo.xaml 的交互逻辑
    /// </summary>
    public partial class frmFailInfo : Window
    {
        public frmFailInfo(string msg)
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
