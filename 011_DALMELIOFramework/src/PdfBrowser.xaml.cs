/*
 * WPF control that wraps a MuPdf Browser element, forwarding open, bookmark navigation and close
 * calls to it and keeping the last opened path.
 */
using System.Windows;
using System.Windows.Controls;
using MuPdf;

namespace DALMELIO.Framework
{
    /// <summary>
    /// PdfBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class PdfBrowser : UserControl
    {

        public string File { get; private set; }

        public PdfBrowser()
        {
            InitializeComponent();

        }


        /// <summary>
        /// showBookmark defaults to false and is applied on every load, replacing the previous
        /// call's setting.
        /// </summary>
        public void LoadFile(string file,bool showBookmark=false)
        {
            Browser.ShowBookmark = showBookmark;
            Browser.OpenFile(file);
            // This is set after OpenFile, so if opening throws, File keeps the previous path.
            this.File = file;
        }
        public void GoTo(string bookmark)
        {
            Browser.Goto(bookmark);
        }

        public void Close()
        {
            Browser.Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

        }


    }
}
