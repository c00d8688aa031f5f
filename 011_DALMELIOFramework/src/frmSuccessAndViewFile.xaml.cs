/*
 * Shows a success message and can open the given file in DALMELIO.Viewer.exe from ExesRoot. The
 * viewer starts as a separate process, and the window does not wait for it.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace DALMELIO.Framework
{
    public partial class frmSuccessAndViewFile : Window
    {
        private string _FilePath = string.Empty;
        public frmSuccessAndViewFile(string filePath, string msg)
        {
            InitializeComponent();
            txt_Msg.Text = msg;
            _FilePath = filePath;
        }

        private void tbView_Click(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Viewer.exe");
            // The path is quoted so that any spaces in it stay within one argument.
            p.StartInfo.Arguments = string.Format("\"{0}\"", _FilePath);
            p.Start();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
