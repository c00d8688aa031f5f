/*
 * Shows a failure message held in a MessageModel set as DataContext, and removes itself after
 * three seconds or when touched. Both paths call the Close extension, which clears the content of
 * the nearest ContentControl ancestor. The Loaded handler creates and starts the timer. A touch
 * stops that timer, when there is one, before closing, so no later tick acts on the detached
 * control.
 */
using DALMELIO.Themes.Controls.MessageBox;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Fail.xaml 的交互逻辑
    /// </summary>
    public partial class Fail : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set as DataContext and holds the message text passed to the constructor.
        /// </summary>
        private MessageModel mode;
        private System.Windows.Threading.DispatcherTimer dTimer;
        public Fail(string message)
        {
            this.InitializeComponent();
            mode = new MessageModel(message);
            this.DataContext = mode;
        }
        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // dTimer is still null if the control is touched before Loaded has run.
            if (dTimer != null) dTimer.Stop();
            this.Close();
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            dTimer = new System.Windows.Threading.DispatcherTimer();
            //设置提示信息显示时间 3s
            dTimer.Interval = new System.TimeSpan(0, 0, 3);
            // The timer is stopped on its first tick or on touch, so Close runs once.
            dTimer.Tick += new System.EventHandler(this.dispatcherTimer_Tick);
            dTimer.Start();
        }
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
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
