/*
 * iText page event handler that stamps each page with a small header line and, optionally, a
 * bottom page number and a rotated watermark. The stamps are drawn beneath the page's existing
 * content. PageNum counts events and is increased even when neither flag is set, so the numbers
 * only match pages when one instance sees each page of one document in order. Every drawing call
 * uses PdfFont, which starts as null.
 */
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace DALMELIO.Framework
{
    public class WatermarkAndPageNumberEventHandler : IEventHandler
    {
        public bool 是否添加水印 { get; set; } = false;
        public bool 是否添加页码 { get; set; } = false;
        public PdfFont PdfFont { get; set; } = null;
        public string 水印字符串 { get; set; } = string.Empty;
        public int FontSize { get; set; } = 18;
        public int PageNum { get; set; } = 0;

        public void HandleEvent(Event @event)
        {
            PageNum++;
            if (是否添加水印 || 是否添加页码)
            {
                PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
                PdfDocument pdfDoc = docEvent.GetDocument();
                PdfPage page = docEvent.GetPage();
                iText.Kernel.Geom.Rectangle pageSize = page.GetPageSize();
                // NewContentStreamBefore places this canvas's drawing under the page's own
                // content.
                PdfCanvas pdfCanvas = new PdfCanvas(page.NewContentStreamBefore(), page.GetResources(), pdfDoc);

                // The header is drawn whenever either flag is set, 10 units below the top edge and
                // 24 units left of the horizontal centre.
                pdfCanvas.BeginText().SetFontAndSize(PdfFont, 7).MoveText(pageSize.GetWidth() / 2 - 24, pageSize.GetHeight() - 10).ShowText("示例软件股份有限公司@Quality In Every Page").EndText();
                if (是否添加页码)
                {

                    DeviceCmyk scolor = new DeviceCmyk(0.5f, 0.5f, 0.5f, 1f);
                    // The page number comes from the handler's own PageNum counter, not from the
                    // document. It is placed 10 units above the bottom and 7 units left of centre.
                    pdfCanvas.SetStrokeColor(scolor)
                        .BeginText()
                        .SetFontAndSize(PdfFont, 7).MoveText(pageSize.GetWidth() / 2 - 7, 10).ShowText(PageNum.ToString())
                        .EndText();
                }

                if (是否添加水印)
                {
                    // The opacity state is applied before SaveState, so it stays on the canvas
                    // after RestoreState.
                    PdfExtGState gState1 = new PdfExtGState().SetFillOpacity(1f);
                    pdfCanvas.SetExtGState(gState1);
                    pdfCanvas.SaveState();
                    DeviceCmyk scolor = new DeviceCmyk(0.5f, 0.5f, 0.5f, 1f);

                    // The watermark is centred on the page with a rotation argument of 45. "测试版本"
                    // is used when no watermark text is set.
                    new Canvas(pdfCanvas, pdfDoc, page.GetPageSize())
                        .SetFontColor(scolor)
                        .SetFontSize(FontSize)
                        .SetFont(PdfFont)
                        .ShowTextAligned(new Paragraph(string.IsNullOrEmpty(水印字符串) ? "测试版本" : 水印字符串), pageSize.GetWidth() / 2, pageSize.GetHeight() / 2,
                        pdfDoc.GetPageNumber(page), TextAlignment.CENTER, VerticalAlignment.MIDDLE, 45);
                    pdfCanvas.RestoreState();


                }
            }
        }
    }
}
