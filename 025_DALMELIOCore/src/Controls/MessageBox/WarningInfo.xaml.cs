/*
 * A user control that shows a warning message with confirm and cancel buttons, bound through a
 * MessageModel set as its DataContext. Confirm raises OnCloseEvent with an OK result and cancel
 * raises it with a Cancel result. In both cases the shared WorkBenchService.MessageBoxPad slot is
 * cleared afterwards if this control is the one held there. A touch clears the slot the same way
 * but does not raise the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// WarningInfo.xaml 的交互逻辑
    /// </summary>
    public partial class WarningInfo : UserControl
    {
        MessageModel mode;
        public System.Windows.Forms.DialogResult Result;

        public WarningInfo(string message)
        {
            // Any failure while loading the markup or building the model is logged with the
            // message text. It is then rethrown as an ApplicationException that wraps the
            // original, so callers can see which message failed to display.
            try
            {

                InitializeComponent();

                mode = new MessageModel(message);
                this.DataContext = mode;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("MessageBox.WarningInfo: msg:" + message, ex);
                throw new ApplicationException("MessageBox.WarningInfo: msg:" + message, ex);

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

        DispatcherTimer dTimer;
        private void UserControl_TouchDown(object sender, TouchEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        private void Button_Click_Sure(object sender, RoutedEventArgs e)
        {
            // The event is raised before the slot is cleared, so handlers run while this control
            // is still the current pad.
            if (OnCloseEvent != null)
            {
                OnCloseEvent(sender, new EventData(System.Windows.Forms.DialogResult.OK));
            }

            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            if (OnCloseEvent != null)
            {
                // This follows the same order as the confirm path, and only the DialogResult
                // differs.
                OnCloseEvent(sender, new EventData(System.Windows.Forms.DialogResult.Cancel));
            }

            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        public event ResultEventDelegate OnCloseEvent;

        public delegate void ResultEventDelegate(object sender, EventArgs e);
    }
}
