/*
 * A rename dialog pre-filled with the old name. OK with non-empty text stores the text in
 * _NewName, raises OnSaved and closes. Cancel or any other close leaves Result false. The Closing
 * handler turns Result into DialogResult, so the window must be shown with ShowDialog, since WPF
 * only accepts DialogResult on a modal window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public partial class frmReName : Window
    {
        /// <summary>
        /// Set only when OK is pressed with a name, so a later close reports DialogResult true.
        /// </summary>
        bool Result = false;
        public frmReName(string msg, string oldName)
        {
            InitializeComponent();
            _OldName = oldName;
            this.txt_NewName.Text = oldName;
        }     
        public string _OldName;
        public string _NewName;

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Empty text warns and keeps the dialog open. Whitespace-only text passes this check.
            if (string.IsNullOrEmpty(txt_NewName.Text))
            {
                GMessageHelper.ShowWarningInfo("文件名称输入不合法？");
            }
            else
            {
                Result = true;
                _NewName = txt_NewName.Text;
                // Handlers run before Close, so they can already read _NewName.
                if (OnSaved != null)
                {
                    OnSaved(this, new EventArgs());
                }
                this.Close();
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public event EventHandler OnSaved;

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This runs on every close path, which is why Cancel needs no code of its own to
            // report false.
            this.DialogResult = Result;
        }
    }
}
