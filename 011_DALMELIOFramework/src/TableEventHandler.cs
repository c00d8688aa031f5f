/*
 * Stamps page numbers at the bottom-left of pages from iText document events, using form XObjects
 * as placeholders. HandleEvent counts pages and draws the current number into a fresh placeholder
 * for each page. Every page shares one total placeholder that stays empty until WriteTotal fills
 * it, so WriteTotal belongs after the last page has been handled.
 */
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Xobject;
using iText.Layout;

namespace DALMELIO.Framework
{
    //自定义页眉页脚
    public class TableEventHandler : IEventHandler
    {
        //当前页
        public int CurrentTablePageNumber { get; set; } = 0;

        //总页数
        public int TotalTablePageNumber { get; set; } = 0;

        /// <summary>
        /// 当前页占位符
        /// </summary>
        private PdfFormXObject CurrentPlaceholder
        {
            get;
            set;
        }

        /// <summary>
        /// 总页数占位符
        /// </summary>
        private PdfFormXObject TotalPlaceholder
        {
            get;
            set;
        }

        //构造函数
        public TableEventHandler()
        {
            //在指定位置创建一个占位符，以便后面填写页码
            CurrentPlaceholder = new PdfFormXObject(new iText.Kernel.Geom.Rectangle(0, 0, 20, 20));
            TotalPlaceholder = new PdfFormXObject(new iText.Kernel.Geom.Rectangle(0, 0, 20, 20));
        }


        public void HandleEvent(Event @event)
        {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
            PdfDocument pdfDoc = docEvent.GetDocument();

            // Both counters rise together from 0. After three events they hold 3, the pages show
            // 1, 2 and 3, and the shared total later reads 3.
            CurrentTablePageNumber++;
            TotalTablePageNumber++;
            //创建一个画布，向占位符输出内容（这里主要用来先预留一个指定大小的矩形，以更新页码）
            PdfPage page = docEvent.GetPage();
            iText.Kernel.Geom.Rectangle pageSize = page.GetPageSize();
            // A new placeholder per page keeps each page's number separate. The placeholder from
            // the constructor is replaced on the first event.
            CurrentPlaceholder = new PdfFormXObject(new iText.Kernel.Geom.Rectangle(0, 0, 20, 20));
            Canvas canvas = new Canvas(CurrentPlaceholder, pdfDoc);
            //location: 0为水平最左距离左边距的距离，3为垂直距离下边距的距离
            canvas.ShowTextAligned(CurrentTablePageNumber.ToString(), 0, 3, iText.Layout.Properties.TextAlignment.LEFT);
            new iText.Kernel.Pdf.Canvas.PdfCanvas(page).AddXObjectAt(CurrentPlaceholder, pageSize.GetLeft(), pageSize.GetBottom());
            // The total sits 20 units right of the current number, which matches the placeholder's
            // 20-unit width.
            new iText.Kernel.Pdf.Canvas.PdfCanvas(page).AddXObjectAt(TotalPlaceholder, pageSize.GetLeft() + 20, pageSize.GetBottom());
        }

        /// <summary>
        /// 输出总页数，就是把前面预留的放tTotalTablePageNumber这个占位符的地方输出总页码
        /// </summary>
        /// <param name="pdf"></param>
        public void WriteTotal(PdfDocument pdf)
        {
            //创建一个画布，向占位符输出内容（这里主要用来先预留一个指定大小的矩形，以更新页码）
            Canvas canvas = new Canvas(TotalPlaceholder, pdf);
            //location: 0为距离左边的距离，3为为垂直距离下边的距离
            canvas.ShowTextAligned(TotalTablePageNumber.ToString(), 0, 3, iText.Layout.Properties.TextAlignment.LEFT);
        }
    }
}
