/*
 * Adapts two HTML viewer controls to the IDocumentHandler contract so the document framework can
 * open, navigate, reload and save HTML documents under a new name. HtmlHandle wraps a Main control
 * and routes each call through its Model.View object, while HtmlHandle2 wraps a ChromiumHtml
 * control and calls it directly. Each provider's CreateHandler returns a new handler, and each
 * handler builds its own viewer control when it is constructed. Close, GoToPage, Print and Save do
 * nothing and report success, and GetSealCount reports zero.
 */
using DALMELIO.Core.Documents;
using System.Windows.Controls;

namespace DALMELIO.Html
{
    internal class HtmlHandle : IDocumentHandler
    {
        /// <summary>
        /// Built together with the handler, so each handler owns one viewer, and GetViewer hands
        /// out this same instance every time.
        /// </summary>
        private Main HtmlViewer = new Main();

        public bool ChangeViewerState(ViewerState state)
        {
          return   HtmlViewer.Model.View.ChangeViewerState(state);
        }

        public bool Close()
        {
            return true;
        }

        public UserControl GetViewer()
        {
            return HtmlViewer; 
        }

        public bool GoTo(object dest)
        {
           return HtmlViewer.Model.View.GoTo(dest);
        }

        public bool GoToPage(int page)
        {
            return true;
        }

        public bool Load(Options opt)
        {
            // Passes the bookmark along with file name, model and GUID; HtmlHandle2.Load forwards
            // only the first three.
            return HtmlViewer.Model.View.LoadFile(opt.FileName, opt.model, opt.GUID, opt.Bookmark);
        }

        public bool Print()
        {
            return true;
        }

        public bool ReLoad()
        {
            return HtmlViewer.Model.View.ReLoad(); 
        }

        public bool Save()
        {
            return true;
        }

        public bool SaveAs(string dest)
        {
            return HtmlViewer.Model.View.SaveAs(dest);
        }
        public int GetSealCount()
        {
            return 0;
        }
    }

    /// <summary>
    /// LaunchCmd registers this provider for DocType.HTML3.
    /// </summary>
    public class HtmlHandleProvider : IDocumentHandleProvider
    {
        public IDocumentHandler CreateHandler()
        {
            return new HtmlHandle();
        }
    }



    internal class HtmlHandle2 : IDocumentHandler
    {
        private ChromiumHtml HtmlViewer = new ChromiumHtml();

        public bool ChangeViewerState(ViewerState state)
        {
            return HtmlViewer.ChangeViewerState(state);
        }

        public bool Close()
        {
            return true;
        }

        public UserControl GetViewer()
        {
            return HtmlViewer;
        }

        public bool GoTo(object dest)
        {
            return HtmlViewer.GoTo(dest);
        }

        public bool GoToPage(int page)
        {
            return true;
        }

        public bool Load(Options opt)
        {
            // No bookmark is forwarded here, so opening at a bookmark depends on which handler is
            // used.
            return HtmlViewer.Load(opt.FileName, opt.model, opt.GUID);
        }

        public bool Print()
        {
            return true;
        }

        public bool ReLoad()
        {
            return HtmlViewer.ReLoad();
        }

        public bool Save()
        {
            return true;
        }

        public bool SaveAs(string dest)
        {
            return HtmlViewer.SaveAs(dest);
        }
        public int GetSealCount()
        {
            return 0;
        }
    }

    /// <summary>
    /// Builds handlers backed by the ChromiumHtml control; LaunchCmd does not register this
    /// provider.
    /// </summary>
    public class HtmlHandleProvider2 : IDocumentHandleProvider
    {
        public IDocumentHandler CreateHandler()
        {
            return new HtmlHandle2();
        }
    }
}
