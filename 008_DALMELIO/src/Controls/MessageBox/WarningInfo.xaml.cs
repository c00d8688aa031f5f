/*
 * Shows a warning and reports the user's choice. Confirm raises OnCloseEvent with DialogResult.OK
 * and cancel raises it with DialogResult.Cancel, each before the Close extension removes the
 * control from its nearest ContentControl ancestor. A touch and the tick handler instead clear
 * only a ContentControl that is the direct parent, and raise no event. Errors during construction
 * are wrapped with the message text.
 */
using DALMELIO.Themes.Controls.MessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// WarningInfo.xaml 的交互逻辑
    /// </summary>
    public partial class WarningInfo : UserControl
    {
        private MessageModel mode;
        public System.Windows.Forms.DialogResult Result;
        public delegate void ResultEventDelegate(Object sender, EventArgs e);//定义委托
        public event ResultEventDelegate OnCloseEvent;

        public WarningInfo(string message)
        {
            // Any failure while loading the markup or setting DataContext is rethrown as an
            // ApplicationException that includes the message and keeps the original as the inner
            // exception.
            try
            {
                this.InitializeComponent();
                mode = new MessageModel(message);
                this.DataContext = mode;
            }
            catch (Exception e)
            {
                throw new ApplicationException("MessageBox.WarningInfo: msg:" + message, e);
            }
        }
        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            System.Windows.DependencyObject parent =
               System.Windows.Media.VisualTreeHelper.GetParent(this);
            // Only the immediate visual parent is checked, so a ContentControl higher up is left
            // untouched.
            if (parent is System.Windows.Controls.ContentControl)
            {
                (parent as System.Windows.Controls.ContentControl).Content = null;
            }
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Performs the same direct-parent removal as a touch, without raising OnCloseEvent.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            System.Windows.DependencyObject parent =
               System.Windows.Media.VisualTreeHelper.GetParent(this);
            if (parent is System.Windows.Controls.ContentControl)
            {
                (parent as System.Windows.Controls.ContentControl).Content = null;
            }
        }
        private void Button_Click_Sure(object sender, RoutedEventArgs e)
        {
            if (OnCloseEvent != null)
            {
                // The sender is the clicked button, not this control, and handlers read the choice
                // from EventData.result.
                OnCloseEvent(sender, new EventData(System.Windows.Forms.DialogResult.OK));
            }
            this.Close();
        }
        /// <summary>
        /// Mirrors confirm, but reports DialogResult.Cancel.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            //返回取消
            if (OnCloseEvent != null)
            {
                OnCloseEvent(sender, new EventData(System.Windows.Forms.DialogResult.Cancel));
            }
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
