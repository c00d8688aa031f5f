/*
 * A user control that shows a success message with an optional description, bound through a small
 * MessageModel set as its DataContext. Its handlers release it from the shared
 * WorkBenchService.MessageBoxPad slot when it is the control held there. The confirm button closes
 * the hosting window when the control is not held there. The cancel button first raises
 * OnCloseEvent with a Cancel result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// SuccessInfo.xaml 的交互逻辑
    /// </summary>
    public partial class SuccessInfo : UserControl
    {
        MessageModel mode;
        public System.Windows.Forms.DialogResult Result;

        public SuccessInfo(string message, string infoDesc = null)
        {
            InitializeComponent();

            // infoDesc may be null and is passed through unchanged as MessageDesc.
            mode = new MessageModel(message, infoDesc);
            this.DataContext = mode;
        }
        public class MessageModel
        {
            public MessageModel(string info, string infoDesc = null)
            {
                Message = info;
                MessageDesc = infoDesc;
            }

            public string Message { get; set; }
            public string MessageDesc { get; set; }
        }

        DispatcherTimer dTimer;
        private void UserControl_TouchDown(object sender, TouchEventArgs e)
        {
            // The slot is cleared only while this instance still occupies it, so a touch on a
            // control that was already replaced cannot remove a newer message.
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
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
            else
            {
                // This path covers the control when it is not held in the pad, such as when it
                // sits in its own window. GetWindow returns null when there is no window ancestor,
                // and then nothing happens.
                if (Window.GetWindow(this) != null)
                    Window.GetWindow(this).Close();
            }
        }
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            if (OnCloseEvent != null)
            {
                // Subscribers receive the clicked button as sender, not this control, and get the
                // result wrapped in EventData.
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
