// Replacement for iText 7 (itext.kernel, itext.io): the members the project calls. A PdfDocument
// opened on a PdfReader reads through iTextSharp.LGPLv2.Core's PdfReader; one opened on a PdfWriter
// collects imported pages, outlines and page-event handlers and writes them out on Close
// (iTextSharp PdfCopy to merge, then PdfStamper for the handlers' drawing and the outlines), or,
// when a layout Document is put on it, renders that Document through an iTextSharp Document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Navigation;
using TS = iTextSharp.text;
using TSP = iTextSharp.text.pdf;

namespace iText.IO.Font
{
    public static class PdfEncodings
    {
        public const string IDENTITY_H = "Identity-H";
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal ImageData(byte[] bytes) { Bytes = bytes; }
        internal byte[] Bytes { get; private set; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(string filename) { return new ImageData(File.ReadAllBytes(filename)); }
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        readonly float x, y, width, height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public float GetLeft() { return x; }
        public float GetBottom() { return y; }
        public float GetWidth() { return width; }
        public float GetHeight() { return height; }

        internal TS.Rectangle ToSharp() { return new TS.Rectangle(x, y, x + width, y + height); }
        internal static Rectangle FromSharp(TS.Rectangle r) { return new Rectangle(r.Left, r.Bottom, r.Width, r.Height); }
    }

    public class PageSize : Rectangle
    {
        public static readonly PageSize A4 = new PageSize(595, 842);

        public PageSize(float width, float height) : base(0, 0, width, height) { }
    }
}

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        internal abstract TS.BaseColor ToSharp();
    }

    public class DeviceCmyk : Color
    {
        readonly float c, m, y, k;
        public DeviceCmyk(float c, float m, float y, float k) { this.c = c; this.m = m; this.y = y; this.k = k; }
        internal override TS.BaseColor ToSharp() { return new TSP.CmykColor(c, m, y, k); }
    }

}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal PdfFont(TSP.BaseFont font) { Font = font; }
        internal TSP.BaseFont Font { get; private set; }
    }

    public static class PdfFontFactory
    {
        public static PdfFont CreateFont(string fontProgram, string encoding, bool embedded)
        {
            return new PdfFont(TSP.BaseFont.CreateFont(fontProgram, encoding, embedded));
        }
    }
}

namespace iText.Kernel.Events
{
    public class Event { }

    public interface IEventHandler
    {
        void HandleEvent(Event @event);
    }

    public class PdfDocumentEvent : Event
    {
        public const string INSERT_PAGE = "InsertPdfPage";

        readonly iText.Kernel.Pdf.PdfPage page;

        internal PdfDocumentEvent(iText.Kernel.Pdf.PdfPage page) { this.page = page; }

        public iText.Kernel.Pdf.PdfDocument GetDocument() { return page.GetDocument(); }
        public iText.Kernel.Pdf.PdfPage GetPage() { return page; }
    }
}

namespace iText.Kernel.Pdf
{
    public class PdfObject
    {
        /// <summary>The object as it is to be used in toDocument (a destination gets the page number it has there).</summary>
        public virtual PdfObject CopyTo(PdfDocument toDocument) { return this; }
    }

    public class PdfName : PdfObject
    {
        public static readonly PdfName Dests = new PdfName("Dests");
        public static readonly PdfName Outlines = new PdfName("Outlines");

        readonly string value;
        PdfName(string value) { this.value = value; }
        public override bool Equals(object obj) { return obj is PdfName n && n.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return "/" + value; }
    }

    /// <summary>Holds no entries of its own; removing one tells the owner (the catalog drops the outlines).</summary>
    public class PdfDictionary : PdfObject
    {
        public PdfObject Remove(PdfName key)
        {
            Removed?.Invoke(key);
            // Always null, even after a key was given; iText 7 returns the value it removed.
            return null;
        }

        internal Action<PdfName> Removed;
    }

    /// <summary>A page as a destination points at it: the document and the 1-based page number there.</summary>
    internal sealed class PageDictionary : PdfDictionary
    {
        public PageDictionary(PdfDocument document, int pageNumber) { Document = document; PageNumber = pageNumber; }
        public PdfDocument Document { get; private set; }
        public int PageNumber { get; private set; }
    }

    /// <summary>An explicit destination array: [page /Fit...] with the rest of the iTextSharp destination string.</summary>
    public class PdfArray : PdfObject
    {
        internal PdfArray(PdfDocument document, int pageNumber, string view)
        {
            Page = new PageDictionary(document, pageNumber);
            View = view;
        }

        internal PageDictionary Page { get; private set; }
        internal string View { get; private set; }

        public override PdfObject CopyTo(PdfDocument toDocument)
        {
            if (toDocument == Page.Document) return this;
            return new PdfArray(toDocument, toDocument.MapImportedPage(Page.Document, Page.PageNumber), View);
        }
    }

    public class PdfStream : PdfObject
    {
        internal PdfStream(TSP.PdfContentByte content) { Content = content; }
        internal TSP.PdfContentByte Content { get; private set; }
    }

    public class PdfResources : PdfObject { }

    public class PdfReader : IDisposable
    {
        public PdfReader(string filename)
        {
            Reader = new TSP.PdfReader(File.ReadAllBytes(filename));
        }

        internal TSP.PdfReader Reader { get; private set; }

        /// <summary>Owner-password restrictions are not enforced by the reader underneath, so this only returns the reader.</summary>
        public PdfReader SetUnethicalReading(bool unethicalReading) { return this; }

        public bool IsOpenedWithFullPermission() { return Reader.IsOpenedWithFullPermissions; }

        public void Close() { Reader.Close(); }
        public void Dispose() { Close(); }
    }

    public class PdfWriter : IDisposable
    {
        readonly string filename;
        Stream stream;

        public PdfWriter(string filename) { this.filename = filename; }

        internal Stream Open()
        {
            if (stream == null) stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            return stream;
        }

        public void Close()
        {
            if (stream != null) stream.Dispose();
        }

        public void Dispose() { Close(); }
    }

    public class PdfPage
    {
        readonly PdfDocument document;
        readonly int number;

        internal PdfPage(PdfDocument document, int number) { this.document = document; this.number = number; }

        internal int Number { get { return number; } }
        public PdfDocument GetDocument() { return document; }
        public Rectangle GetPageSize() { return Rectangle.FromSharp(document.Stamper.Reader.GetPageSize(number)); }
        /// <summary>
        /// Works only while Close runs the INSERT_PAGE handlers. At any other time Stamper is null
        /// and this throws, whereas iText 7 gives a page a new content stream whenever it is asked.
        /// </summary>
        public PdfStream NewContentStreamBefore() { return new PdfStream(document.Stamper.GetUnderContent(number)); }
        public PdfResources GetResources() { return new PdfResources(); }
    }

    public class PdfCatalog
    {
        readonly PdfDocument document;
        readonly PdfDictionary dictionary = new PdfDictionary();

        internal PdfCatalog(PdfDocument document)
        {
            this.document = document;
            dictionary.Removed = key => { if (key.Equals(PdfName.Outlines)) document.DropOutlines(); };
        }

        public PdfDictionary GetPdfObject() { return dictionary; }

        /// <summary>The Dests tree, the only one the project asks for.</summary>
        public PdfNameTree GetNameTree(PdfName treeType) { return new PdfNameTree(document); }
    }

    public class PdfNameTree
    {
        readonly PdfDocument document;

        internal PdfNameTree(PdfDocument document) { this.document = document; }

        /// <summary>Each named destination (name tree and the old /Dests dictionary) as its explicit destination.</summary>
        public IDictionary<string, PdfObject> GetNames()
        {
            var names = new Dictionary<string, PdfObject>();
            if (document.Source == null) return names;
            foreach (var old in new[] { true, false })
                foreach (var pair in TSP.SimpleNamedDestination.GetNamedDestination(document.Source, old))
                {
                    var dest = document.ParseDestination(pair.Value);
                    if (dest != null) names[pair.Key] = dest;
                }
            return names;
        }
    }

    public class PdfDocument : IDisposable
    {
        readonly PdfWriter writer;
        readonly PdfReader reader;
        readonly List<KeyValuePair<string, IEventHandler>> handlers = new List<KeyValuePair<string, IEventHandler>>();
        internal readonly List<KeyValuePair<PdfDocument, int>> Imported = new List<KeyValuePair<PdfDocument, int>>();
        PdfOutline outlines;
        PdfCatalog catalog;
        bool closed;

        public PdfDocument(PdfReader reader)
        {
            this.reader = reader;
        }

        public PdfDocument(PdfWriter writer)
        {
            this.writer = writer;
        }

        internal TSP.PdfReader Source { get { return writer == null ? reader.Reader : null; } }
        internal iText.Layout.Document Layout { get; set; }
        internal PdfWriter Writer { get { return writer; } }
        /// <summary>Open while Close hands the written pages to the INSERT_PAGE handlers.</summary>
        internal TSP.PdfStamper Stamper { get; private set; }

        public int GetNumberOfPages()
        {
            if (Source != null) return Source.NumberOfPages;
            if (Layout != null) return Layout.PageCount;
            return Imported.Count;
        }

        public int GetPageNumber(PdfPage page) { return page.Number; }

        public int GetPageNumber(PdfDictionary pageDictionary)
        {
            return pageDictionary is PageDictionary p ? p.PageNumber : -1;
        }

        public PdfCatalog GetCatalog() { return catalog ?? (catalog = new PdfCatalog(this)); }

        public void AddEventHandler(string type, IEventHandler handler)
        {
            handlers.Add(new KeyValuePair<string, IEventHandler>(type, handler));
        }

        internal IEnumerable<IEventHandler> HandlersOf(string type)
        {
            return handlers.Where(h => h.Key == type).Select(h => h.Value).ToList();
        }

        /// <summary>The outline tree; a read document builds it from the file's bookmarks.</summary>
        public PdfOutline GetOutlines(bool updateOutlines)
        {
            if (outlines == null || (updateOutlines && Source != null))
            {
                outlines = PdfOutline.Root(this);
                if (Source != null)
                {
                    var marks = TSP.SimpleBookmark.GetBookmark(Source);
                    if (marks != null) outlines.AddBookmarks(marks);
                }
            }
            return outlines;
        }

        internal void DropOutlines() { outlines = null; }

        public int CopyPagesTo(int pageFrom, int pageTo, PdfDocument toDocument)
        {
            for (int i = pageFrom; i <= pageTo; i++) toDocument.Imported.Add(new KeyValuePair<PdfDocument, int>(this, i));
            return toDocument.Imported.Count;
        }

        internal int MapImportedPage(PdfDocument from, int pageNumber)
        {
            var index = Imported.FindIndex(p => p.Key == from && p.Value == pageNumber);
            return index < 0 ? pageNumber : index + 1;
        }

        /// <summary>Turns an iTextSharp destination ("3 XYZ 0 792 0") or a named one into an explicit destination.</summary>
        internal PdfArray ParseDestination(string destination)
        {
            if (string.IsNullOrWhiteSpace(destination)) return null;
            var parts = destination.Trim().Split(new[] { ' ' }, 2);
            if (!int.TryParse(parts[0], out var page)) return null;
            return new PdfArray(this, page, parts.Length > 1 ? parts[1] : "Fit");
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            if (writer == null) { reader.Close(); return; }
            if (Layout != null) Layout.Close();
            else WriteImported();
            writer.Close();
        }

        public void Dispose() { Close(); }

        void WriteImported()
        {
            byte[] merged;
            using (var ms = new MemoryStream())
            {
                var doc = new TS.Document();
                var copy = new TSP.PdfCopy(doc, ms);
                doc.Open();
                if (Imported.Count == 0)
                {
                    doc.SetPageSize(PageSize.A4.ToSharp());
                    copy.PageEmpty = false;
                    doc.NewPage();
                }
                foreach (var page in Imported)
                    copy.AddPage(copy.GetImportedPage(page.Key.Source, page.Value));
                doc.Close();
                merged = ms.ToArray();
            }

            var output = writer.Open();
            var mergedReader = new TSP.PdfReader(merged);
            Stamper = new TSP.PdfStamper(mergedReader, output);
            Stamper.Writer.CloseStream = false;
            // INSERT_PAGE handlers run here, once per merged page, after all pages are in. iText 7
            // instead fires the event as each page is added.
            for (int i = 1; i <= mergedReader.NumberOfPages; i++)
                foreach (var handler in HandlersOf(PdfDocumentEvent.INSERT_PAGE))
                    handler.HandleEvent(new PdfDocumentEvent(new PdfPage(this, i)));
            if (outlines != null && outlines.GetAllChildren().Count > 0)
                Stamper.Outlines = outlines.ToBookmarks();
            Stamper.Close();
            Stamper = null;
        }
    }

    public class PdfOutline
    {
        readonly PdfDocument document;
        readonly List<PdfOutline> children = new List<PdfOutline>();
        string title;
        PdfDestination destination;
        bool open;

        PdfOutline(PdfDocument document, string title) { this.document = document; this.title = title; }

        internal static PdfOutline Root(PdfDocument document) { return new PdfOutline(document, "Outlines"); }

        public string GetTitle() { return title; }
        public PdfDestination GetDestination() { return destination; }
        public IList<PdfOutline> GetAllChildren() { return children; }

        public PdfOutline AddOutline(string title)
        {
            var child = new PdfOutline(document, title);
            children.Add(child);
            return child;
        }

        public void AddDestination(PdfDestination destination) { this.destination = destination; }

        public void AddAction(iText.Kernel.Pdf.Action.PdfAction action)
        {
            if (action.Destination != null) destination = action.Destination;
        }

        internal void Adopt(PdfOutline child) { children.Add(child); }

        /// <summary>A copy for another document whose destinations point at that document's pages.</summary>
        internal PdfOutline CopyTo(PdfDocument to)
        {
            var copy = new PdfOutline(to, title) { open = open };
            if (destination != null) copy.destination = (PdfDestination)destination.CopyTo(to);
            foreach (var child in children) copy.Adopt(child.CopyTo(to));
            return copy;
        }

        internal void AddBookmarks(IList<System.util.INullValueDictionary<string, object>> marks)
        {
            foreach (var mark in marks)
            {
                var child = AddOutline(mark.TryGetValue("Title", out var t) ? t as string : "");
                if (mark.TryGetValue("Open", out var o)) child.open = "true".Equals(o as string, StringComparison.OrdinalIgnoreCase);
                if (mark.TryGetValue("Page", out var page) && page is string p)
                {
                    var array = document.ParseDestination(p);
                    if (array != null) child.destination = new PdfExplicitDestination(array);
                }
                else if (mark.TryGetValue("Named", out var named) && named is string n)
                    child.destination = new PdfStringDestination(n);
                if (mark.TryGetValue("Kids", out var kids) && kids is IList<System.util.INullValueDictionary<string, object>> list)
                    child.AddBookmarks(list);
            }
        }

        internal IList<System.util.INullValueDictionary<string, object>> ToBookmarks()
        {
            var list = new List<System.util.INullValueDictionary<string, object>>();
            foreach (var child in children)
            {
                var mark = new System.util.NullValueDictionary<string, object>();
                mark["Title"] = child.title ?? "";
                mark["Open"] = child.open ? "true" : "false";
                var page = child.destination?.PageIn(document) ?? 0;
                if (page > 0)
                {
                    mark["Action"] = "GoTo";
                    mark["Page"] = page + " " + child.destination.View;
                }
                if (child.children.Count > 0) mark["Kids"] = child.ToBookmarks();
                list.Add(mark);
            }
            return list;
        }
    }
}

namespace iText.Kernel.Pdf.Navigation
{
    using iText.Kernel.Pdf;

    public abstract class PdfDestination : PdfObject
    {
        /// <summary>The page the destination points at: the page object for GetPageNumber.</summary>
        public abstract PdfDictionary GetDestinationPage(IDictionary<string, PdfObject> names);

        internal abstract int PageIn(PdfDocument document);
        internal virtual string View { get { return "Fit"; } }

        public static PdfDestination MakeDestination(PdfObject pdfObject)
        {
            if (pdfObject is PdfArray array) return new PdfExplicitDestination(array);
            // iText 7 also turns a string or name into a named destination; here anything but an
            // explicit array throws.
            throw new ArgumentException("Not a destination: " + pdfObject);
        }
    }

    public class PdfExplicitDestination : PdfDestination
    {
        readonly PdfArray array;
        readonly int pageNumber;
        readonly string view;

        internal PdfExplicitDestination(PdfArray array) { this.array = array; }
        PdfExplicitDestination(int pageNumber, string view) { this.pageNumber = pageNumber; this.view = view; }

        public static PdfExplicitDestination CreateFitB(int pageNum) { return new PdfExplicitDestination(pageNum, "FitB"); }

        public override PdfDictionary GetDestinationPage(IDictionary<string, PdfObject> names)
        {
            return array != null ? array.Page : null;
        }

        internal override string View { get { return array != null ? array.View : view; } }

        internal override int PageIn(PdfDocument document)
        {
            if (array == null) return pageNumber;
            return array.Page.Document == document ? array.Page.PageNumber : document.MapImportedPage(array.Page.Document, array.Page.PageNumber);
        }

        public override PdfObject CopyTo(PdfDocument document)
        {
            if (array == null) return this;
            return new PdfExplicitDestination((PdfArray)array.CopyTo(document));
        }
    }

    public class PdfStringDestination : PdfDestination
    {
        readonly string name;
        internal PdfStringDestination(string name) { this.name = name; }

        public override PdfDictionary GetDestinationPage(IDictionary<string, PdfObject> names)
        {
            return names != null && names.TryGetValue(name, out var dest) && dest is PdfArray array ? array.Page : null;
        }

        /// <summary>Named destinations are not carried into another document, so the outline gets no page.</summary>
        internal override int PageIn(PdfDocument document) { return 0; }
    }
}

namespace iText.Kernel.Pdf.Action
{
    using iText.Kernel.Pdf.Navigation;

    public class PdfAction : iText.Kernel.Pdf.PdfObject
    {
        internal PdfDestination Destination { get; private set; }
        public static PdfAction CreateGoTo(PdfDestination destination) { return new PdfAction { Destination = destination }; }
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState : iText.Kernel.Pdf.PdfObject
    {
        internal float FillOpacity = 1f;
        public PdfExtGState SetFillOpacity(float fillingAlphaConstant) { FillOpacity = fillingAlphaConstant; return this; }
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    /// <summary>A form XObject. Text written into one keeps nothing here, so placing one
    /// (PdfCanvas.AddXObjectAt) draws nothing.</summary>
    public class PdfFormXObject : iText.Kernel.Pdf.PdfObject
    {
        public PdfFormXObject(Rectangle bBox) { }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    using iText.Kernel.Colors;
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Extgstate;

    public class PdfCanvas
    {
        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document)
        {
            // The resources and document are ignored, and drawing goes straight into the content
            // byte.
            Content = contentStream.Content;
        }

        public PdfCanvas(PdfPage page) : this(page.NewContentStreamBefore(), page.GetResources(), page.GetDocument()) { }

        internal TSP.PdfContentByte Content { get; private set; }

        public PdfCanvas BeginText() { Content.BeginText(); return this; }
        public PdfCanvas EndText() { Content.EndText(); return this; }
        public PdfCanvas SetFontAndSize(iText.Kernel.Font.PdfFont font, float size) { Content.SetFontAndSize(font.Font, size); return this; }
        public PdfCanvas MoveText(double x, double y) { Content.MoveText((float)x, (float)y); return this; }
        public PdfCanvas ShowText(string text) { Content.ShowText(text); return this; }
        public PdfCanvas SetStrokeColor(Color color) { Content.SetColorStroke(color.ToSharp()); return this; }
        public PdfCanvas SaveState() { Content.SaveState(); return this; }
        public PdfCanvas RestoreState() { Content.RestoreState(); return this; }
        public PdfCanvas AddXObjectAt(iText.Kernel.Pdf.Xobject.PdfFormXObject xObject, float x, float y) { return this; }

        public PdfCanvas SetExtGState(PdfExtGState extGState)
        {
            Content.SetGState(new TSP.PdfGState { FillOpacity = extGState.FillOpacity });
            return this;
        }
    }
}

namespace iText.Kernel.Pdf.Canvas.Draw
{
    public interface ILineDrawer
    {
    }

    public class DottedLine : ILineDrawer
    {
        internal float LineWidth { get { return 1; } }
        internal float Gap { get { return 4; } }
    }
}

namespace iText.Kernel.Utils
{
    using iText.Kernel.Pdf;

    public class PdfMerger
    {
        readonly PdfDocument document;
        readonly bool mergeOutlines = true;

        public PdfMerger(PdfDocument pdfDocument) { document = pdfDocument; }

        /// <summary>Tags are not kept here; mergeOutlines false leaves the sources' outlines out.</summary>
        public PdfMerger(PdfDocument pdfDocument, bool mergeTags, bool mergeOutlines) { document = pdfDocument; this.mergeOutlines = mergeOutlines; }

        /// <summary>Appends the pages and, as iText 7 does by default, the outlines that point into them.</summary>
        public PdfMerger Merge(PdfDocument from, int fromPage, int toPage)
        {
            from.CopyPagesTo(fromPage, toPage, document);
            if (!mergeOutlines) return this;
            var root = document.GetOutlines(false);
            foreach (var child in from.GetOutlines(false).GetAllChildren()) root.Adopt(child.CopyTo(document));
            return this;
        }

        public void Close() { document.Close(); }
    }
}
