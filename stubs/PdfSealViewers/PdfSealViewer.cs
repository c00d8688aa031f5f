// Stand-in for the CA vendors' PDF signing viewer controls that 027 shows (Plugin.Controls): no page rendering,
// no seal placing; it keeps the open file and counts the signatures the PDF holds.
using System.IO;
using System.Windows.Controls;

namespace DALMELIO.Extension.Ixsatia.Plugin.Controls
{
    /// <summary>
    /// Stand-in for the CA vendors' PDF signing viewers (ActiveX controls, Windows only): it shows which file is open
    /// and counts the signatures the PDF holds; it renders no page and places no seal.
    /// </summary>
    public class PdfSealViewer : UserControl
    {
        private readonly TextBlock text = new TextBlock { Margin = new System.Windows.Thickness(10) };

        public PdfSealViewer()
        {
            Content = text;
        }

        private string fileName;

        public void OpenFile(string fileName, bool readOnly)
        {
            this.fileName = fileName;
            text.Text = Path.GetFileName(fileName);
        }

        /// <summary>Nothing is rendered, so there is nothing to refresh.</summary>
        public void ReLoad()
        {
        }

        public void Save()
        {
        }

        public void Print()
        {
        }

        public void Close()
        {
            fileName = null;
            text.Text = string.Empty;
        }

        public void GoTo(object dest)
        {
        }

        public void GoToPage(int page)
        {
        }

        public int GetSealCount()
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return 0;
            var reader = new iTextSharp.text.pdf.PdfReader(fileName);
            try { return reader.AcroFields.GetSignatureNames().Count; }
            finally { reader.Close(); }
        }
    }

    /// <summary>CA锁签章查看器</summary>
    public class PDFReader : PdfSealViewer
    {
    }

    /// <summary>手机移动证书签章查看器</summary>
    public class BJCAPdfSeal : PdfSealViewer
    {
    }

    /// <summary>全国共享互认CA签章查看器</summary>
    public class PDFViewers : PdfSealViewer
    {
        public void Goto(object dest)
        {
            GoTo(dest);
        }
    }
}
