// Stand-in for NetOffice.WordApi: the Word object model members the project calls, over a plain document reader
// instead of Word (a host program). Documents.OpenNoRepairDialog reads a .docx (DocumentFormat.OpenXml): its
// paragraphs' text and bookmark names. ExportAsFixedFormat, and SaveAs to PDF, write those paragraphs to a PDF
// (iTextSharp.LGPLv2.Core) in simsun.ttf beside this dll, the font 011's PdfChnFont takes, else in the built-in,
// not embedded Chinese font STSong-Light (the PDF reader then shows the text in a Chinese font of its own). SaveAs
// to another format copies the opened file. A file that is missing or not a .docx (a .doc) fails to open with a
// COMException, as Word's does; so does ActiveWindow while no document is open. Nothing is shown: windows,
// views, options and selections only keep what is set on them, there are no command bars, and printing does nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml.Packaging;
using NetOffice.WordApi.Enums;
using Pdf = iTextSharp.text;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace NetOffice.WordApi
{
    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public bool Visible { get; set; }
        public string Version { get; } = "16.0";
        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get; }
        public Selection Selection { get; } = new Selection();
        public bool ShowWindowsInTaskbar { get; set; }
        public Options Options { get; } = new Options();
        public NetOffice.OfficeApi.CommandBars CommandBars { get; } = new NetOffice.OfficeApi.CommandBars();

        public Window ActiveWindow
        {
            get
            {
                if (Documents.Active == null) throw new COMException("此命令无效，因为没有打开的文档。", unchecked((int)0x800A1098));
                return Documents.Active.Window;
            }
        }

        public void Quit(object saveChanges = null, object originalFormat = null, object routeDocument = null)
        {
            Documents.Close(saveChanges, originalFormat, routeDocument);
        }
    }

    public class Window
    {
        public string Caption { get; set; }
        public void ToggleRibbon() { }
        public View View { get; } = new View();
        public Pane ActivePane { get; } = new Pane();
        public bool DisplayScreenTips { get; set; }
        public WdWindowState WindowState { get; set; }
        public int UsableHeight { get; }
    }

    public class Documents
    {
        readonly List<Document> open = new List<Document>();

        internal Documents(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
        internal Document Active { get; set; }

        /// <summary>Opens a .docx: its paragraphs and bookmarks are read, the file is not kept open.</summary>
        public Document OpenNoRepairDialog(object fileName, params object[] args)
        {
            var file = Path.GetFullPath(fileName.ToString());
            if (!File.Exists(file)) throw new COMException("找不到文件: " + file, unchecked((int)0x800A1436));
            var paragraphs = new List<string>();
            var bookmarks = new List<string>();
            try
            {
                using (var package = WordprocessingDocument.Open(file, false))
                {
                    var body = package.MainDocumentPart.Document.Body;
                    paragraphs.AddRange(body.Descendants<W.Paragraph>().Select(p => p.InnerText));
                    bookmarks.AddRange(body.Descendants<W.BookmarkStart>().Select(b => b.Name?.Value));
                }
            }
            catch (Exception ex)
            {
                throw new COMException("无法打开文件，文件格式不是 Word 文档(.docx): " + file + " (" + ex.Message + ")", unchecked((int)0x800A16A0));
            }
            return Add(new Document(this, file, paragraphs, bookmarks));
        }

        public Document Add(object template = null, object newTemplate = null, object documentType = null, object visible = null)
        {
            return Add(new Document(this, null, new List<string>(), new List<string>()));
        }

        Document Add(Document document)
        {
            open.Add(document);
            Active = document;
            return document;
        }

        internal void Remove(Document document)
        {
            open.Remove(document);
            Active = open.LastOrDefault();
        }

        public void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null)
        {
            foreach (var document in open.ToList()) document.Close(saveChanges, originalFormat, routeDocument);
        }
    }

    public class Document
    {
        readonly Documents documents;
        readonly string fullName;
        readonly List<string> paragraphs;

        internal Document(Documents documents, string fullName, List<string> paragraphs, List<string> bookmarks)
        {
            this.documents = documents;
            this.fullName = fullName;
            this.paragraphs = paragraphs;
            Bookmarks = new Bookmarks(bookmarks);
            Window = new Window { Caption = fullName != null ? Path.GetFileName(fullName) : "文档1" };
        }

        internal Window Window { get; }
        public Bookmarks Bookmarks { get; }
        public bool SpellingChecked { get; set; }
        public bool ShowSpellingErrors { get; set; }

        public void Activate()
        {
            documents.Active = this;
        }

        /// <summary>The stand-in changes no content, so the opened file is already what Save would write.</summary>
        public void Save() { }

        /// <summary>args[0] is the WdSaveFormat: PDF writes the paragraphs, any other copies the opened file.</summary>
        public void SaveAs(object fileName, params object[] args)
        {
            var file = Path.GetFullPath(fileName.ToString());
            var format = args.Length > 0 && args[0] is WdSaveFormat ? (WdSaveFormat)args[0] : WdSaveFormat.wdFormatDocumentDefault;
            if (format == WdSaveFormat.wdFormatPDF) WritePdf(file);
            else if (fullName == null) throw new COMException("新文档只能另存为 PDF: " + file, unchecked((int)0x800A1066));
            else if (!string.Equals(file, fullName, StringComparison.OrdinalIgnoreCase)) File.Copy(fullName, file, true);
        }

        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, params object[] args)
        {
            WritePdf(Path.GetFullPath(outputFileName));
        }

        public void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null)
        {
            documents.Remove(this);
        }

        /// <summary>The stand-in has no printer: printing does nothing.</summary>
        public void PrintOut(params object[] args) { }

        void WritePdf(string file)
        {
            var simsun = Path.Combine(Path.GetDirectoryName(typeof(Document).Assembly.Location), "simsun.ttf");
            var font = new Pdf.Font(File.Exists(simsun)
                ? Pdf.pdf.BaseFont.CreateFont(simsun, Pdf.pdf.BaseFont.IDENTITY_H, Pdf.pdf.BaseFont.NOT_EMBEDDED)
                : Pdf.pdf.BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", Pdf.pdf.BaseFont.NOT_EMBEDDED), 10.5f);
            using (var stream = new FileStream(file, FileMode.Create))
            {
                var pdf = new Pdf.Document(Pdf.PageSize.A4);
                var writer = Pdf.pdf.PdfWriter.GetInstance(pdf, stream);
                pdf.Open();
                foreach (var paragraph in paragraphs) pdf.Add(new Pdf.Paragraph(paragraph.Length > 0 ? paragraph : " ", font));
                writer.PageEmpty = false;
                pdf.Close();
            }
        }
    }

    public class Bookmarks
    {
        readonly List<string> names;

        internal Bookmarks(List<string> names)
        {
            this.names = names;
        }

        public bool Exists(string name)
        {
            return names.Contains(name);
        }
    }

    public class Font
    {
        public WdColor Color { get; set; }
    }

    public class Selection
    {
        public Font Font { get; } = new Font();
        public int EndKey(object unit = null, object extend = null) { return 0; }
        public object GoTo(object what = null, object which = null, object count = null, object name = null) { return null; }
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdUnits { wdStory = 6 }
    public enum WdMovementType { wdExtend = 1 }
    public enum WdColor { }
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1 }
    public enum WdSaveOptions { wdSaveChanges = -1, wdDoNotSaveChanges = 0 }
    public enum WdSaveFormat { wdFormatDocumentDefault = 16, wdFormatPDF = 17 }
    public enum WdAlertLevel { wdAlertsNone = 0 }
    public enum WdGoToItem { wdGoToBookmark = -1, wdGoToPage = 1 }
    public enum WdGoToDirection { wdGoToAbsolute = 1 }
}
