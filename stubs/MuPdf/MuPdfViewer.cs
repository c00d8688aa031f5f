// Stand-in for MuPdf's MuPdfViewer (a PDF renderer control): it checks and remembers the file and the bookmark asked
// for and shows the file name instead of rendering pages.
using System;
using System.IO;
using System.Windows.Controls;

namespace MuPdf
{
    public class MuPdfViewer : ContentControl
    {
        public bool ShowBookmark { get; set; }

        public string FileName { get; private set; }

        public string CurrentBookmark { get; private set; }

        public void OpenFile(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("PDF file not found", file);
            FileName = file;
            CurrentBookmark = null;
            Content = Path.GetFileName(file);
        }

        public void Goto(string bookmark)
        {
            CurrentBookmark = bookmark;
        }

        public void Close()
        {
            FileName = null;
            CurrentBookmark = null;
            Content = null;
        }
    }
}
