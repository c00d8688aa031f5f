/*
 * Shows a success message that a touch or either button removes. A touch clears only a
 * ContentControl that is the direct visual parent. The buttons use the Close extension, which
 * walks up to the nearest ContentControl ancestor. Cancel raises OnCloseEvent with an EventData
 * carrying DialogResult.Cancel before closing, while confirm closes without raising it.
 */
using DALMELIO.Themes.Controls.MessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// SuccessInfo.xaml 的交互逻辑
    /// </summary>
    public partial class SuccessInfo : UserControl
    {
        private MessageModel mode;
        /// <summary>
        /// Has EventHandler's shape, so subscribers cast e to EventData to read the result.
        /// </summary>
        public delegate void ResultEventDelegate(Object sender, EventArgs e);//定义委托
        public event ResultEventDelegate OnCloseEvent;
        public System.Windows.Forms.DialogResult Result;
        public SuccessInfo(string message)
        {
            this.InitializeComponent();
            mode = new MessageModel(message);
            this.DataContext = mode;
        }
        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            System.Windows.DependencyObject parent =
               System.Windows.Media.VisualTreeHelper.GetParent(this);
            // When the direct parent is not a ContentControl, the touch leaves the control in
            // place.
            if (parent is System.Windows.Controls.ContentControl)
            {
                (parent as System.Windows.Controls.ContentControl).Content = null;
            }
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Removes the control through the Close extension, like the confirm button.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }
        private void Button_Click_Sure(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            //返回取消
            if (OnCloseEvent != null)
            {
                // Handlers run while the control is still attached and receive the clicked button
                // as sender.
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
