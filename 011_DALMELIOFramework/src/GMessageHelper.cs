/*
 * Shows modal message dialogs (confirmations, success, failure, warning and error-table windows)
 * in front of a background that covers the main window. Each public WPF method runs on the UI
 * thread through the application dispatcher, builds one dialog window and passes it to
 * ShowDialogWithBg. ShowDialogWithBg either places a MessageBackground in the workbench's
 * PoppedUpPad slot or falls back to a separate frmBackground window, and clears or closes that
 * background once the dialog returns. WinForms dialogs use ShowDialogWithProcessBg instead, with
 * an frmServiceBg window as their owner.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows;
    using DALMELIO.Framework;
    using DALMELIO.Framework.Models;
    using System.Windows.Forms;

    public class GMessageHelper
    {
        /// <summary>
        /// 这里是网上抄的, 不成功改用手工打开 frmBackground
        /// </summary>
        public static bool ShowDialogWithBg(Window frm)
        {
            // Before the workbench is initialized there is no pad slot to use, so the separate
            // background window is used instead.
            if (!ServiceManager.WorkBenchService.IsInit)
                return ShowDialogWithfrmBg(frm);
            // A MessageBackground already in the slot means a dialog is open. Using the fallback
            // here stops the inner call from replacing that pad and then setting it to null in its
            // finally block.
            if (null != ServiceManager.WorkBenchService.PoppedUpPad && (ServiceManager.WorkBenchService.PoppedUpPad is MessageBackground))
                return ShowDialogWithfrmBg(frm);

            try {
                // The pad stays in the slot while the dialog is open. The finally block clears it
                // even if ShowDialog throws.
                if (ServiceManager.WorkBenchService.IsInit) ServiceManager.WorkBenchService.PoppedUpPad = new MessageBackground();
                frm.Owner = ServiceManager.MainWindow;
                // The dialog is given the main window's rendered size and placed at 0,0.
                frm.Width = frm.Owner.RenderSize.Width;
                frm.Height = frm.Owner.RenderSize.Height;
                frm.Left = 0;
                frm.Top = 0;

                // ShowDialog returns a nullable bool, so a null result counts as false.
                return frm.ShowDialog() == true;
            } finally {
                ServiceManager.WorkBenchService.PoppedUpPad = null;
            }
        }

        private static bool ShowDialogWithfrmBg(Window frm)
        {
            Window back = new frmBackground();
            // The primary screen's working area is the default. It is used when the main window is
            // missing or hidden, and in that case the background has no owner.
            System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            if (null != ServiceManager.MainWindow && ServiceManager.MainWindow.IsVisible)
            {
                Window o = ServiceManager.MainWindow;
                rect = new System.Drawing.Rectangle((int)o.Left, (int)o.Top, (int)o.ActualWidth, (int)o.ActualHeight);
                // For a maximized window, the working area of the screen under the window's centre
                // is used. For example, Left -8 and width 1936 give a centre X of 960.
                if (ServiceManager.MainWindow.WindowState == WindowState.Maximized)
                    rect = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)o.Left + rect.Width / 2, (int)o.Top + rect.Height / 2));
                back.Owner = o;
            }
            back.Width = rect.Width;
            back.Height = rect.Height;

            try
            {
                back.Show();
                back.Left = rect.X;
                back.Top = rect.Y;
                // Owning the dialog by the background keeps it in front of the background.
                frm.Owner = back;
                frm.Width = rect.Width;
                frm.Height = rect.Height;
                frm.Left = rect.X;
                frm.Top = rect.Y;

                return frm.ShowDialog() == true;
            }
            finally
            {
                // The owner is activated before it is detached so that focus goes back to the main
                // window when the background closes.
                if (null != back.Owner)
                {
                    back.Owner.Activate();
                    back.Owner = null;
                }
                back.Close();
            }
        }

        public static bool Question(string message)
        {
            // Invoke is synchronous and returns the lambda's result, so the answer can be read
            // from a non-UI thread.
            return System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmConfirm(message)));
        }

        public static bool QuestionWithSave(string message, ref bool savesln)
        {
            // A ref parameter cannot be captured by a lambda. The value is copied to a local, the
            // inner finally reads IsDoSave after the dialog closes, and the outer finally writes
            // it back even if an exception is thrown.
            bool tosave = savesln;
            try
            {
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var frm = new frmConfirmWithSave(message, tosave);
                    try { return ShowDialogWithBg(frm); }
                    finally { tosave = frm.IsDoSave; }
                });
            }
            finally { savesln = tosave; }
        }

        [Obsolete("下版本将删除，请改用 if (GMessageHelper.Question(string message)){....}")]
        public static void Question(string message, Action YesAction, Action NoAction = null)
        {
            if (Question(message))
            {
                YesAction();
            }
            else
            {
                if (NoAction != null)
                {
                    NoAction();
                }
            }
        }

        public static void Fail(string message = "保存失败")
        {
            ShowFailInfo(message);
        }

        public static void ShowFailInfo(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmFailInfo(message)));
        }

        public static void ShowDataTableInfoAndExcelTotal_Old(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath)
        {
            // The _Old overloads show frmItemFail, while the overloads without that suffix show
            // frmBQItemFail with the same arguments.
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmItemFail(listErroInfo, listOfErrorDataTables, basePath)));
        }
        public static void ShowDataTableInfoAndExcelTotal_Old(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath, bool isNew)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmItemFail(listErroInfo, listOfErrorDataTables, basePath, isNew)));
        }

        public static void ShowDataTableInfoAndExcelTotal(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmBQItemFail(listErroInfo, listOfErrorDataTables, basePath)));
        }

        public static void ShowDataTableInfoAndExcelTotal(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath, bool isNew)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmBQItemFail(listErroInfo, listOfErrorDataTables, basePath, isNew)));
        }

        public static void Success(string message = "保存成功")
        {
            ShowSuccessInfo(message);
        }

        public static void ShowSuccessInfo(string message = "保存成功")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmSuccess(message)));
        }

        public static void ShowSuccessInfoWithViewFile(string filePath, string message = "保存成功")
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmSuccessAndViewFile(filePath, message)));
        }

        public static void ShowIssuanceSuccess(string filePath, string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmSuccessIssuance(filePath, message)));
        }

        public static void ShowWarningInfo(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmWarning(message)));
        }

        public static void ShowWarningWithDetail(string message, string html)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ShowDialogWithBg(new frmWarningWithHtmlDetail(message, html)));
        }

        public static DialogResult ShowDialogWithProcessBg(Form frm)
        {
            // The WinForms dialog is shown modally with frmServiceBg as its owner. Before the
            // background is closed, its handle is passed to WinAPIHelper.SetActiveParentWindow.
            var back = new frmServiceBg();
            try
            {
                back.Show();
                return frm.ShowDialog(back);
            }
            finally
            {
                WinAPIHelper.SetActiveParentWindow(back.Handle);
                back.Close();
            }
        }

        public static DialogResult ShowDialogWithBg(Form frm, IntPtr parent)
        {
            return ShowDialogWithProcessBg(frm);
        }
    }
}
