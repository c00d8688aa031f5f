/*
 * Shows a warning message held in a MessageModel set as DataContext. Its code-behind has no timer
 * or buttons and removes the control on touch, through the Close extension clearing the nearest
 * ContentControl ancestor's content.
 */
using DALMELIO.Themes.Controls.MessageBox;
using System.Windows.Input;


namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Warning.xaml 的交互逻辑
    /// </summary>
    public partial class Warning : System.Windows.Controls.UserControl
    {
        private MessageModel mode;
        public Warning(string message)
        {
            this.InitializeComponent();
            mode = new MessageModel(message);
            this.DataContext = mode;
        }

        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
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
