/*
 * Static entry points for showing message controls: each helper builds one of the MessageBox user
 * controls and assigns it to the work bench's MessageBoxPad. The notification helpers wrap that in
 * a synchronous Dispatcher.Invoke on the application's UI dispatcher, so they can be called from
 * any thread and return once the control is assigned. Question instead blocks its caller until the
 * user answers.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace DALMELIO.Core.Controls.MessageBox
{

    public class MessageInfo
    {
        public static DialogResult DialogResultInfo;

        public static void Confirm()
        {

        }

        /// <summary>
        /// Creates the control and assigns the pad without the dispatcher, so the caller must
        /// already be on the UI thread. It then polls IsDone every millisecond while
        /// Application.DoEvents pumps pending messages, letting the question's button or touch
        /// handlers run and end the loop; any callback the user chose has run by the time this
        /// returns.
        /// </summary>
        public static void Question(string message, Action YesAction, Action NoAction = null)
        {
            Question ques = new Question(YesAction, message, NoAction);
            GEB7ServiceManager.WorkBenchService.MessageBoxPad = ques;
            while (!ques.IsDone) {
                Thread.Sleep(1);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        public static void Fail(string message = "保存失败")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                Fail fail = new Fail(message);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = fail;
            }));
        }

        public static void ShowFailInfo(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                FailInfo fail = new FailInfo(message);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = fail;
            }));
        }

        public static void Success(string message = "保存成功")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                Success success = new Success(message);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = success;
            }));
        }

        public static void ShowSuccessInfo(string message = "保存成功", string messageDesc = "")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                SuccessInfo success = new SuccessInfo(message, messageDesc);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = success;
            }));

        }

        /// <summary>
        /// Warning and ShowWarningInfo build the same WarningInfo control; they differ only in
        /// Warning's default text.
        /// </summary>
        public static void Warning(string message = "网络环境不畅通")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                WarningInfo warning = new WarningInfo(message);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = warning;
            }));
        }

        public static void ShowWarningInfo(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                WarningInfo warning = new WarningInfo(message);
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = warning;
            }));
        }
    }

    public class EventData : EventArgs
    {
        public DialogResult result;

        public EventData(DialogResult _result)
        {
            result = _result;
        }
    }

}
