/*
 * Shows a success message held in a MessageModel set as DataContext, and removes itself from its
 * nearest ContentControl host after three seconds or on touch. Loaded starts the timer. A touch
 * stops it first, so a pending tick cannot close the control again.
 */
using DALMELIO.Themes.Controls.MessageBox;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Success.xaml 的交互逻辑
    /// </summary>
    public partial class Success : System.Windows.Controls.UserControl
    {
        private MessageModel mode;
        private System.Windows.Threading.DispatcherTimer dTimer;
        public Success(string message)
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
            // A new timer is created on every Loaded event. It is stopped on its first tick or on
            // touch, so Close runs once.
            dTimer = new System.Windows.Threading.DispatcherTimer();
            //设置提示信息显示时间 3s
            dTimer.Interval = new System.TimeSpan(0, 0, 3);
            dTimer.Tick += new System.EventHandler(this.dispatcherTimer_Tick);
            dTimer.Start();
        }
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            // Close clears the nearest ContentControl ancestor's content; with no such ancestor it
            // does nothing.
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
