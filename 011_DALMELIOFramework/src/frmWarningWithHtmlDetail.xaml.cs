/*
 * Warning window that shows a message. On OK it writes the supplied HTML to a file in the temp
 * folder, opens that file with the default handler for .html files, and closes.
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

    public partial class frmWarningWithHtmlDetail : Window
    {
        private string htmlcontent { get; set; }
        public frmWarningWithHtmlDetail(string msg, string html)
        {
            this.InitializeComponent();
            htmlcontent = html;
            txt_Msg.Text = msg;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file name comes from GuidHelper.GetGuid with an .html extension, so the
                // shell opens it as a web page.
                var url = Path.Combine(Path.GetTempPath() , string.Format("{0}.html", GuidHelper.GetGuid()));
                File.WriteAllText(url, htmlcontent);
                Process.Start(url);
                // Closes only after the file opens; on failure the error is shown and the window
                // stays open.
                Close();
                
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
