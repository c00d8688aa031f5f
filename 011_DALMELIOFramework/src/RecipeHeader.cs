/*
 * An iTextSharp page event helper that prepares a Helvetica font and a drawing surface when the
 * document opens, then writes the title near the top-left of each new page. OnOpenDocument has to
 * run before OnStartPage, because OnStartPage draws with the font and content byte set there.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DALMELIO.Framework
{
    #region ITextDemo_01
    public class RecipeHeader : PdfPageEventHelper
    {
       // header
        PdfContentByte cb;
        // template 
        PdfTemplate template;

        private string _Title;
        public string Title
        {
			get { return _Title; }
			set { _Title = value; }
        }

        private string _HeaderLeft;
        public string HeaderLeft
        {
			get { return _HeaderLeft; }
			set { _HeaderLeft = value; }
        }

        private string _HeaderRight;
        public string HeaderRight
        {
			get { return _HeaderRight; }
			set { _HeaderRight = value; }
        }

        private Font _HeaderFont;
        public Font HeaderFont
        {
			get { return _HeaderFont; }
			set { _HeaderFont = value; }
        }

        private Font _FooterFont;
        public Font FooterFont
        {
			get { return _FooterFont; }
			set { _FooterFont = value; }
        }

        #region Fields
        private BaseFont bf = null;
        private DateTime PrintTime = DateTime.Now;
        #endregion
        #region Properties


        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            try
            {
                // PrintTime is reset to the moment the document opens, replacing the value taken
                // at construction.
                PrintTime = DateTime.Now;
                bf = iTextSharp.text.pdf.BaseFont.CreateFont(
                                     "Helvetica",
                                     BaseFont.CP1252, false);


                cb = writer.DirectContent;
                // Makes a 50 by 50 template on the writer's direct content. If font or template
                // creation throws DocumentException or IOException, the exception is caught and
                // the fields keep their earlier values.
                template = cb.CreateTemplate(50, 50);
            }
            catch (DocumentException)
            {

            }
            catch (System.IO.IOException)
            {

            }
        }

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            base.OnStartPage(writer, document);
            iTextSharp.text.Rectangle pageSize = document.PageSize;

            if (Title != string.Empty)
            {
                cb.BeginText();
                cb.SetFontAndSize(bf, 15);
                cb.SetRgbColorFill(50, 50, 200);
                // GetLeft(18) and GetTop(24) offset the baseline 18 units right of the left edge
                // and 24 units below the top. On a page 842 units high with origin zero, that
                // gives (18, 818).
                cb.SetTextMatrix(pageSize.GetLeft(18), pageSize.GetTop(24));
                cb.ShowText(Title);
                cb.EndText();
            }
        }
        #endregion
    }
    #endregion

}
