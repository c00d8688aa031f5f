/*
 * Shows a yes/no question. The confirm and cancel buttons each run their callback, if one was
 * given, on the control's dispatcher, then remove the control through the Close extension and set
 * IsDone. A touch removes the control without running either callback and leaves IsDone false.
 */
using DALMELIO.Themes.Controls.MessageBox;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Question.xaml 的交互逻辑
    /// </summary>
    public partial class Question : System.Windows.Controls.UserControl
    {
        private MessageModel mode;
        public bool IsDone { get; set; }
        private System.Action _YesCallback;
        private System.Action _NoCallback;
        public Question(System.Action YesCallback, string message, System.Action NoCallback)
        {
            this.InitializeComponent();
            IsDone = false;
            _YesCallback = YesCallback;
            _NoCallback = NoCallback;
            mode = new MessageModel(message);
            this.DataContext = mode;
        }

        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.Close();
        }

        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            this.Close();
        }
        private void Button_Click_Sure(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_YesCallback != null)
            {
                // Dispatcher.Invoke waits for the callback to finish, so it completes before the
                // control is detached.
                this.Dispatcher.Invoke(_YesCallback);
            }
            this.Close();
            // Becomes true only after the control has been removed from its host.
            IsDone = true;
        }
        private void Button_Click_Cancel(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_NoCallback != null)
            {
                this.Dispatcher.Invoke(_NoCallback);
            }
            this.Close();
            IsDone = true;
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
