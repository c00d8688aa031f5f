/*
 * Shows a yes/no question bound to a MessageModel and records that it was answered for
 * MessageInfo.Question, which polls IsDone. The confirm and cancel buttons each run their optional
 * callback synchronously on the control's dispatcher, then clear the work bench's MessageBoxPad if
 * it still holds this instance, and finally set IsDone.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// Question.xaml 的交互逻辑
    /// </summary>
    public partial class Question : UserControl
    {
        /// <summary>
        /// Polled by MessageInfo.Question. It is set by the two button handlers, after the
        /// callback and the pad clearing, and by touch dismissal after the pad clearing.
        /// </summary>
        public bool IsDone { get; set; }

        MessageModel mode;
        private Action _YesCallback;
        private Action _NoCallback;
        /// <summary>
        /// Either callback may be null; IsDone starts false so the caller's polling loop keeps
        /// waiting until a handler sets it.
        /// </summary>
        public Question(Action YesCallback, string message, Action NoCallback)
        {
            InitializeComponent();
            IsDone = false;
            _YesCallback = YesCallback;
            _NoCallback = NoCallback;
            mode = new MessageModel(message);
            this.DataContext = mode;
        }

        /// <summary>
        /// Touch dismissal clears the pad and sets IsDone, but runs no callback.
        /// </summary>
        private void UserControl_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
            IsDone = true;
        }

        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        /// <summary>
        /// The callback runs before the pad is checked: if it assigns a new message to
        /// MessageBoxPad, the identity check fails and that new message stays visible. IsDone is
        /// set either way, so the polling loop always ends after a click.
        /// </summary>
        private void Button_Click_Sure(object sender, RoutedEventArgs e)
        {
            if (_YesCallback != null) {
                this.Dispatcher.Invoke(_YesCallback);
            }
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
            IsDone = true;
        }

        /// <summary>
        /// Same order as confirm; a null NoCallback, the default from MessageInfo.Question, is
        /// skipped and the click only dismisses.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {

            if (_NoCallback != null) {
                this.Dispatcher.Invoke(_NoCallback);
            }
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this) {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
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
