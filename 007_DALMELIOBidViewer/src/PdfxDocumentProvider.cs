using System.IO;
using System.Windows.Controls;
using DALMELIO.Core.Documents;

namespace DALMELIO.BidViewer
{
    /// <summary>
    /// The DocType.PDFX viewer of the bid viewer: each document opens in its own PDFXControl (012's
    /// PDF-XChange control). Registered by App at start, removed when the main window closes.
    /// </summary>
    public class PdfxDocumentProvider : IDocumentHandleProvider
    {
        /// <summary>
        /// Each call returns a new handler, so every document gets its own control.
        /// </summary>
        public IDocumentHandler CreateHandler()
        {
            return new PdfxDocumentHandler();
        }
    }

    public class PdfxDocumentHandler : IDocumentHandler
    {
        private PDFXControl control;
        private Options options;

        public bool Load(Options opt)
        {
            // A null option set or a missing file returns false and leaves the handler's previous
            // state as it was.
            if (opt == null || !File.Exists(opt.FileName))
            {
                return false;
            }
            options = opt;
            control = new PDFXControl();
            control.OpenFile(opt.FileName, opt.ReadOnly, opt.ShowBookMark);
            return true;
        }

        public bool ReLoad()
        {
            // Reopens with the options of the last successful Load. Close always returns true.
            return Close() && Load(options);
        }

        public bool SaveAs(string dest)
        {
            // Copies the opened file as it is on disk, and overwrites dest if it exists.
            File.Copy(options.FileName, dest, true);
            return true;
        }

        public bool Save()
        {
            return true;
        }

        public bool Close()
        {
            control?.Close();
            return true;
        }

        public bool Print()
        {
            control.Print();
            return true;
        }

        public bool GoTo(object dest)
        {
            // This handler reports navigation and viewer-state changes as not done.
            return false;
        }

        public bool GoToPage(int page)
        {
            return false;
        }

        public bool ChangeViewerState(ViewerState state)
        {
            return false;
        }

        public int GetSealCount()
        {
            // This viewer always reports no seals.
            return 0;
        }

        public UserControl GetViewer()
        {
            // Null until a Load succeeds.
            return control;
        }
    }
}
