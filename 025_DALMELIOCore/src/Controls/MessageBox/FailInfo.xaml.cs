/*
 * Shows a failure message that stays until the user acts: a touch or either button clears the work
 * bench's MessageBoxPad when it holds this instance. Its Loaded handler starts nothing, so no
 * timeout applies. The confirm button also handles the case where the control is not the current
 * pad content but sits in a window of its own, closing that window instead.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// FailInfo.xaml 的交互逻辑
    /// </summary>
    public partial class FailInfo : UserControl
    {
        MessageModel mode;


        public FailInfo(string message)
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        /// <summary>
        /// If the pad holds this instance it is cleared; otherwise the enclosing window, when there
        /// is one, is closed. Any exception is logged with a fixed prefix and not rethrown, so a
        /// failed close leaves the message open.
        /// </summary>
        private void Button_Click_Sure(object sender, RoutedEventArgs e)
        {
            try {
                if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                    GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
                }
                else if (Window.GetWindow(this) != null) {
                    Window.GetWindow(this).Close();
                }
            }
            catch (System.Exception ex) {
                GEB7Logger.Error("MessageBox.FailInfo_Sure:" + ex.Message);
            }
        }

        /// <summary>
        /// Cancel only clears the pad; unlike confirm, it never closes a hosting window.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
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
