using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Document handling shared by the pages.
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// Releases a PDF before it is overwritten: closes it in the work pad's PDF view when that view shows it, and in
        /// the signature helper when that helper is in use.
        /// </summary>
        public static void ClosePDF(string file)
        {
            if (string.IsNullOrEmpty(file)) return;
            var app = Application.Current;
            if (app != null)
            {
                app.Dispatcher.Invoke(() =>
                {
                    var pad = ServiceManager.WorkBenchService.WorkPad as FrameworkElement;
                    var look = pad?.DataContext as LookDocumentPageModel;
                    if (look != null && look.Browser != null && string.Equals(look.Browser.File, file, StringComparison.OrdinalIgnoreCase))
                        look.Browser.Close();
                });
            }
            if (GSignature.Files.Count > 0)
            {
                try
                {
                    GSignature.Document(file).Close();
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(ex);
                }
            }
        }

        // Members used by the region modules' template page (006 TemplatePageModel).

        /// <summary>
        /// The file's extension equals ext (".pdf", ".docx"), ignoring case.
        /// </summary>
        public static bool IsType(string file, string ext)
        {
            return string.Equals(System.IO.Path.GetExtension(file), ext, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsWord(string file) => WordHelper.IsWord(file);

        /// <summary>
        /// The PDF carries a seal (counted by the signature helper).
        /// </summary>
        public static bool isSignature(string file) => GSignature.GetSealCount(file) > 0;

        public static void FileCopy(string source, string dest) => GFileHelper.FileCopy(source, dest);

        public static void FileDelete(string file) => GFileHelper.FileDelete(file);

        /// <summary>
        /// An HTML form page in the browser, bound to its page model and scrolled to the bookmark.
        /// </summary>
        public static UserControl OpenHtml(string file, HtmlPageModel model, string bookmark)
        {
            var browser = new HtmlBrowser();
            browser.LoadFile(file, model, bookmark);
            return browser;
        }

        /// <summary>
        /// A PDF in the read-only PDF view, scrolled to the bookmark when one is given. Signing is
        /// done on the signature page (SignaturePageModel), so sign is not used by this view.
        /// </summary>
        public static UserControl OpenPDF(string file, bool sign, bool showBookmark, string bookmark)
        {
            var browser = new PdfBrowser();
            browser.LoadFile(file, showBookmark);
            if (!string.IsNullOrEmpty(bookmark)) browser.GoTo(bookmark);
            return browser;
        }
    }
}
