/*
 * WPF control that hosts a WordOcx WinForms control inside the host element and forwards document
 * calls to it. Every public call except Close first runs InitBrowser, which creates the WordOcx on
 * first use and attaches it to the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// MsWordBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class MsWordBrowser : UserControl
    {
        public WordOcx Browser { get;  set; }
            
        public MsWordBrowser()
        {
            InitializeComponent();
        }

        private void InitBrowser()
        {
            if (this.Browser == null)
            {
                this.Browser = new WordOcx();
            }
            // A WinForms control shows only as the child of the WindowsFormsHost.
            if (host.Child != this.Browser) host.Child = this.Browser;
            this.DataContext = this;
        }

        public bool LoadFile(string file, bool readOnly = true, bool showBookmark = false)
        {
            InitBrowser();
            try
            {
                this.Browser.ShowDoc(file, readOnly);
                return true;
            }
            catch (Exception)
            {

                // Any failure while showing the document is reported only as false; the exception
                // is neither logged nor rethrown.
                return false;
            }

        }

        public void GoTo(string bookmark)
        {
            InitBrowser();
            this.Browser.Goto(bookmark);

        }

        public void GoTo(int page)
        {
            InitBrowser();
            this.Browser.Goto(page);
        }

        public bool Close()
        {
            // Close before any load has no WordOcx and succeeds at once; a close error is rethrown
            // with only its message kept.
            if (this.Browser!= null) {
                try
                {
                    this.Browser.CloseDoc(false);
                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("文件关闭异常：" + ex.Message);
                }
            }
            return true;
        }
    }
}
