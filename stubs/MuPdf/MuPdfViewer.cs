// Stand-in for MuPdf's MuPdfViewer (a PDF renderer control): it checks the file asked for and shows its name
// instead of rendering pages; bookmarks have nothing to scroll.
using System.IO;
using System.Windows.Controls;

namespace MuPdf
{
    public class MuPdfViewer : ContentControl
    {
        public bool ShowBookmark { get; set; }

        public void OpenFile(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("PDF file not found", file);
            Content = Path.GetFileName(file);
        }

        public void Goto(string bookmark) { }

        public void Close()
        {
            Content = null;
        }
    }
}
