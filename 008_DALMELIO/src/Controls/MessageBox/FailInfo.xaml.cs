/*
 * Shows a failure message that stays until the user touches it or presses the confirm button. Both
 * paths call the Close extension to clear the nearest ContentControl ancestor. Unlike Fail, it
 * starts no timer.
 */
using DALMELIO.Themes.Controls.MessageBox;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// FailInfo.xaml 的交互逻辑
    /// </summary>
    public partial class FailInfo : System.Windows.Controls.UserControl
    {
        private MessageModel mode;
        public FailInfo(string message)
        {
            this.InitializeComponent();
            mode = new MessageModel(message);
            this.DataContext = mode;
        }
        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.Close();
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Button_Click_Sure(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        public class MessageModel
        {
            public MessageModel(string info)
            {
                Message = info;
            }
            public string Message { get; set; }
        }
    }
}
