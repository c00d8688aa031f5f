/*
 * Confirmation window that shows a message. OK launches DALMELIO.Viewer.exe from
 * ServiceManager.ExesRoot with the given file and then closes; Cancel only closes.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class frmSuccessIssuance : Window
    {
        private string _FilePath = string.Empty;

        public frmSuccessIssuance(string bsfile, string msg)
        {
            this.InitializeComponent();
            txt_Msg.Text = msg;
            _FilePath = bsfile;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = (Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Viewer.exe"));
                // The path is wrapped in double quotes so a path with spaces arrives as one
                // argument.
                p.StartInfo.Arguments = (string.Format("\"{0}\"", _FilePath));
                p.Start();
                // Closes only after Start succeeds; a launch failure is logged and shown, and the
                // window stays open.
                Close();
                
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
