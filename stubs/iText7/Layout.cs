// Replacement for iText 7 (itext.layout): Document, Canvas and the elements the project calls.
// A Document renders at once through an iTextSharp.LGPLv2.Core Document and PdfWriter on the
// PdfDocument's output; Canvas.ShowTextAligned draws through iTextSharp's ColumnText.
using System;
using System.Collections.Generic;
using System.Linq;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Canvas.Draw;
using iText.Layout.Element;
using iText.Layout.Properties;
using TS = iTextSharp.text;
using TSP = iTextSharp.text.pdf;

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT, CENTER }
    public enum VerticalAlignment { MIDDLE }
    public enum TabAlignment { RIGHT }
}

namespace iText.Layout
{
    /// <summary>Font, size, colour and alignment shared by Document, Canvas and the elements.</summary>
    public abstract class ElementPropertyContainer<T> where T : ElementPropertyContainer<T>
    {
        internal PdfFont Font;
        internal float? FontSize;
        internal Color FontColor;
        internal TextAlignment? Alignment;

        public T SetFont(PdfFont font) { Font = font; return (T)this; }
        public T SetFontSize(float fontSize) { FontSize = fontSize; return (T)this; }
        public T SetFontColor(Color fontColor) { FontColor = fontColor; return (T)this; }
        public T SetTextAlignment(TextAlignment alignment) { Alignment = alignment; return (T)this; }

        internal static int ToSharp(TextAlignment? alignment)
        {
            return alignment == TextAlignment.CENTER ? TS.Element.ALIGN_CENTER : TS.Element.ALIGN_LEFT;
        }
    }

    public abstract class RootElement<T> : ElementPropertyContainer<T> where T : RootElement<T>
    {
        /// <summary>The iTextSharp font for text inside this root: the element's own settings over the root's.</summary>
        internal TS.Font FontFor<TE>(ElementPropertyContainer<TE> element, ElementPropertyContainer<Paragraph> parent) where TE : ElementPropertyContainer<TE>
        {
            var font = element.Font ?? parent?.Font ?? Font;
            var size = element.FontSize ?? parent?.FontSize ?? FontSize ?? 12f;
            var color = element.FontColor ?? parent?.FontColor ?? FontColor;
            var baseFont = font != null ? font.Font : TSP.BaseFont.CreateFont(TSP.BaseFont.HELVETICA, TSP.BaseFont.WINANSI, false);
            return new TS.Font(baseFont, size, TS.Font.NORMAL, color != null ? color.ToSharp() : TS.BaseColor.Black);
        }

        internal TS.Paragraph ToSharp(Paragraph paragraph)
        {
            var result = new TS.Paragraph { Alignment = ToSharp(paragraph.Alignment ?? Alignment) };
            foreach (var part in paragraph.Children)
            {
                if (part is Text text)
                    result.Add(new TS.Chunk(text.GetText(), FontFor(text, paragraph)));
                else
                {
                    var stop = paragraph.TabStops.FirstOrDefault();
                    var leader = stop?.Leader as DottedLine;
                    TSP.draw.IDrawInterface separator = leader != null
                        ? new TSP.draw.DottedLineSeparator { Gap = leader.Gap, LineWidth = leader.LineWidth }
                        : (TSP.draw.IDrawInterface)new TSP.draw.VerticalPositionMark();
                    result.Add(new TS.Chunk(separator));
                }
            }
            return result;
        }
    }

    public class Document : RootElement<Document>
    {
        readonly PdfDocument pdfDocument;
        readonly TS.Document document;
        readonly TSP.PdfWriter writer;
        bool closed;

        public Document(PdfDocument pdfDoc) : this(pdfDoc, PageSize.A4) { }

        public Document(PdfDocument pdfDoc, PageSize pageSize)
        {
            pdfDocument = pdfDoc;
            pdfDoc.Layout = this;
            document = new TS.Document(pageSize.ToSharp(), 36, 36, 36, 36);
            writer = TSP.PdfWriter.GetInstance(document, pdfDoc.Writer.Open());
            writer.CloseStream = false;
            document.Open();
        }

        internal int PageCount { get { return writer.PageNumber; } }

        public Document Add(Paragraph paragraph)
        {
            document.Add(ToSharp(paragraph));
            return this;
        }

        public Document Add(Image image)
        {
            var sharp = image.ToSharp();
            var width = document.PageSize.Width - document.LeftMargin - document.RightMargin;
            var height = document.PageSize.Height - document.TopMargin - document.BottomMargin;
            if (sharp.ScaledWidth > width || sharp.ScaledHeight > height) sharp.ScaleToFit(width, height);
            document.Add(sharp);
            return this;
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            writer.PageEmpty = false;
            document.Close();
            pdfDocument.Close();
        }
    }

    public class Canvas : RootElement<Canvas>
    {
        readonly PdfCanvas canvas;

        /// <summary>
        /// In this stub rootArea and pdfDocument are ignored, and text goes straight onto the page
        /// canvas. In iText 7 the Canvas lays its content out inside rootArea.
        /// </summary>
        public Canvas(PdfCanvas pdfCanvas, PdfDocument pdfDocument, Rectangle rootArea) { canvas = pdfCanvas; }

        /// <summary>On a form XObject (see PdfFormXObject): writes nothing that would show.</summary>
        public Canvas(iText.Kernel.Pdf.Xobject.PdfFormXObject formXObject, PdfDocument pdfDocument) { }

        /// <summary>Writes the paragraph at (x, y); radAngle is in radians, as in iText 7.</summary>
        public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
        {
            var phrase = new TS.Phrase();
            foreach (TS.IElement chunk in ToSharp(p)) phrase.Add(chunk);
            var size = p.FontSize ?? FontSize ?? 12f;
            // iTextSharp puts the baseline at y; move it along the text's normal for MIDDLE.
            var shift = size * 0.35f;
            var dx = (float)(Math.Sin(radAngle) * shift);
            var dy = (float)(-Math.Cos(radAngle) * shift);
            var degrees = (float)(radAngle * 180.0 / Math.PI % 360.0);
            TSP.ColumnText.ShowTextAligned(canvas.Content, ToSharp(textAlign), phrase, x + dx, y + dy, degrees);
            return this;
        }

        /// <summary>
        /// This overload draws nothing in this stub, unlike iText 7, which writes the text at (x,
        /// y).
        /// </summary>
        public Canvas ShowTextAligned(string text, float x, float y, TextAlignment textAlign) { return this; }
    }
}

namespace iText.Layout.Element
{
    public interface ILeafElement { }

    public class Text : ElementPropertyContainer<Text>, ILeafElement
    {
        readonly string text;
        public Text(string text) { this.text = text ?? ""; }
        public string GetText() { return text; }
    }

    public class Tab : ILeafElement { }

    /// <summary>The leader is drawn up to the right margin, where the project's one right tab stop sits.</summary>
    public class TabStop
    {
        /// <summary>
        /// This stub ignores tabPosition and tabAlignment, whereas iText 7 places the tab at
        /// tabPosition with that alignment.
        /// </summary>
        public TabStop(float tabPosition, TabAlignment tabAlignment, iText.Kernel.Pdf.Canvas.Draw.ILineDrawer tabLeader) { Leader = tabLeader; }

        internal iText.Kernel.Pdf.Canvas.Draw.ILineDrawer Leader { get; private set; }
    }

    public class Paragraph : ElementPropertyContainer<Paragraph>
    {
        internal readonly List<ILeafElement> Children = new List<ILeafElement>();
        internal readonly List<TabStop> TabStops = new List<TabStop>();

        public Paragraph() { }
        public Paragraph(string text) { Add(text); }
        public Paragraph(Text text) { Add(text); }

        public Paragraph Add(string text) { Children.Add(new Text(text)); return this; }
        public Paragraph Add(ILeafElement element) { Children.Add(element); return this; }
        public Paragraph AddTabStops(params TabStop[] tabStops) { TabStops.AddRange(tabStops); return this; }
    }

    public class Image
    {
        readonly ImageData data;
        public Image(ImageData img) { data = img; }
        internal TS.Image ToSharp() { return TS.Image.GetInstance(data.Bytes); }
    }
}
