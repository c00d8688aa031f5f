using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;

namespace DALMELIO.Core.Reports2.PageEvents
{
    /// <summary>
    /// The page event of a report's PdfWriter: hands every event on to the events in Events, in
    /// list order (tables add theirs while they are laid out).
    /// </summary>
    public class PageEventsManger : PdfPageEventHelper
    {
        public List<IPdfPageEvent> Events = new List<IPdfPageEvent>();

        /// <summary>The writer this manager is registered on.</summary>
        public PdfWriter PagePdfWriter { get; set; }

        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            foreach (var e in Events.ToArray()) e.OnOpenDocument(writer, document);
        }

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            foreach (var e in Events.ToArray()) e.OnStartPage(writer, document);
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            foreach (var e in Events.ToArray()) e.OnEndPage(writer, document);
        }

        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            foreach (var e in Events.ToArray()) e.OnCloseDocument(writer, document);
        }
    }
}
