/*
 * Shows a short failure message from a bound MessageModel and removes itself from the work bench's
 * MessageBoxPad after three seconds or on a touch. Both paths clear the pad only while it still
 * holds this instance, so a message assigned later by another call is left in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// Fail.xaml 的交互逻辑
    /// </summary>
    public partial class Fail : UserControl
    {
        MessageModel mode;

        public Fail(string message)
        {
            InitializeComponent();
            mode = new MessageModel(message);
            this.DataContext = mode;
        }

        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }


        private System.Windows.Threading.DispatcherTimer dTimer;
        /// <summary>
        /// Loaded can fire again if the control is reattached, so any earlier timer is stopped
        /// first and only the newest timer can dismiss the message.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (dTimer != null) {
                dTimer.Stop();
            }
            dTimer = new System.Windows.Threading.DispatcherTimer();
            dTimer.Interval = new System.TimeSpan(0, 0, 3);
            dTimer.Tick += dispatcherTimer_Tick;
            dTimer.Start();
        }

        /// <summary>
        /// The sender is the timer itself; stopping it makes the three-second dismissal fire once,
        /// and the pad is cleared only if this instance is still the one shown.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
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
