/*
 * Counts the pages of one TableData and writes page numbers into PdfTemplate objects. The
 * constructor takes the writer's direct content from the page event manager and creates two 20x20
 * templates. OnStartPage writes the current table page number into CurrentPageTemplate, then
 * replaces it with a fresh template and advances both of the table's counters. OnCloseDocument
 * writes TotalTablePageNumber into template. TableData registers the event before adding its table
 * and calls OnCloseDocument itself afterwards.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;

namespace DALMELIO.Core.Reports2
{
    public class TableHeaderFooterEvent : PdfPageEventHelper
    {
        /// <summary>
        /// Writer's direct content; every template here is created from it.
        /// </summary>
        PdfContentByte cb;

        // we will put the final number of pages in a template
        public PdfTemplate template;
        /// <summary>
        /// Receives the number of the page being started; it is replaced after each write, so every
        /// page's number lives in its own template.
        /// </summary>
        public PdfTemplate CurrentPageTemplate;
        private TableData table;

        private string _Title;
        private string _HeaderLeft;
        private string _HeaderRight;
        private Font _HeaderFont;
        private Font _FooterFont;
        /// <summary>
        /// Font from PdfChnFont, used at size 8 for both page numbers.
        /// </summary>
        BaseFont bf;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        public string HeaderLeft
        {
            get { return _HeaderLeft; }
            set { _HeaderLeft = value; }
        }
        public string HeaderRight
        {
            get { return _HeaderRight; }
            set { _HeaderRight = value; }
        }
        public Font HeaderFont
        {
            get { return _HeaderFont; }
            set { _HeaderFont = value; }
        }
        public Font FooterFont
        {
            get { return _FooterFont; }
            set { _FooterFont = value; }
        }

        public TableHeaderFooterEvent( TableData _table, DALMELIO.Core.Reports2.PageEvents.PageEventsManger pageEventsManger)
        {
            table = _table;
            bf = PdfChnFont.GetiTextPdfBaseFont();
            cb = pageEventsManger.PagePdfWriter.DirectContent ;
            template = cb.CreateTemplate(20, 20);
            CurrentPageTemplate = cb.CreateTemplate(20, 20);
        }


        /// <summary>
        /// Replaces the font, content and template with a 50x50 one; if DocumentException or
        /// IOException is thrown, the values set by the constructor stay in place.
        /// </summary>
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            try
            {      
				bf = PdfChnFont.GetiTextPdfBaseFont();
                cb = writer.DirectContent;
                template = cb.CreateTemplate(50, 50);
			}
            catch (DocumentException)
            {
            }
            catch (IOException)
            {
            }
        }

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            // Counts each page start after registration. The table starts at 1, so a table whose
            // rows start two new pages ends with a total of 3.
            table.TotalTablePageNumber ++;

            base.OnStartPage(writer, document);
            CurrentPageTemplate.BeginText();
            CurrentPageTemplate.SetFontAndSize(bf, 8);
            CurrentPageTemplate.SetTextMatrix(0, 0);
            // The counter is written before it is incremented: the first page started writes 1 and
            // leaves the counter at 2.
            CurrentPageTemplate.ShowText(table.CurrentTablePageNumber .ToSafeString() );
            CurrentPageTemplate.EndText();

            // A fresh template keeps the next page's number from overwriting the one just written.
            CurrentPageTemplate = cb.CreateTemplate(20, 20);
            table.CurrentTablePageNumber ++;
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
        }

        /// <summary>
        /// Writes the final TotalTablePageNumber with the same font and size, so wherever template
        /// is shown it displays the finished count.
        /// </summary>
        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            base.OnCloseDocument(writer, document);
            template.BeginText();

            template.SetFontAndSize(bf, 8);
            template.SetTextMatrix(0, 0);
            template.ShowText(table.TotalTablePageNumber.ToSafeString());
            template.EndText();
        }
    }

}
