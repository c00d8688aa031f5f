/*
 * Holds a document path and the PdfBrowser that displays it. The constructor rejects an empty path
 * and creates the browser; OpenFile must then be called to load the file with the bookmark setting
 * given at construction.
 */
using System;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public class LookDocumentPageModel : WpfPageModel
    {
        private PdfBrowser _Browser;
        private string _File;

        public PdfBrowser Browser
        {
            get => _Browser;
            set
            {
                if (Equals(_Browser, value)) return;
                _Browser = value;
                RaisePropertyChanged();
            }
        }

        public string File
        {
            get => _File;
            private set
            {
                if (string.Equals(_File, value, StringComparison.Ordinal)) return;
                _File = value;
                RaisePropertyChanged();
            }
        }

        private bool Bookmark = true;

        public LookDocumentPageModel(string file, bool bookmark = true)
        {
            if (string.IsNullOrEmpty(file)) throw new Exception("文件不能为空");

            this.File = file;
            this.Bookmark = bookmark;
            this.Browser = new PdfBrowser();
        }


        /// <summary>
        /// Loading is separate from construction, so the file is not read until this runs.
        /// </summary>
        public void OpenFile()
        {
            Browser.LoadFile(File, this.Bookmark);
        }



        /// <summary>
        /// Always reports zero errors and writes that zero into ErrorCount.
        /// </summary>
        public override int SumErrorCount()
        {
            var err = 0;
            this.ErrorCount = err;
            return err;
        }
    }
}
