/*
 * Report item for a PageBreak element: when rendered it adds a next-page area break to the iText
 * document. The constructor keeps the report and the XML element but reads no attributes from it,
 * so Name keeps its default text and the other properties stay unset unless assigned.
 */
namespace DALMELIO.Framework
{
    using iText.Layout;
    using iText.Layout.Element;
    using iText.Layout.Properties;
    using System.Xml.Linq;

    internal class PageBreak : IReportItem
    {
        public IReport Report { get; set; }
        public string ParametersStr { get; set; }
        private string _name = "Default Page break Item Name";
        private XElement _XMLConfig;

        public PageBreak(XElement reportItem, IReport report)
        {
            Report = report;
            _XMLConfig = reportItem;
        }

        public string Outline { get; set; }
        public iText.Kernel.Pdf.PdfOutline ParentOutline { get; set; }

        public string Text { get; set; }

        public string TagName { get; set; }
        public string DataSourceStr { get; set; }

        public IDataSource ParentDataSource { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string Visible { get; set; }
        public XElement XMLConfig
        {
            get
            {
                return _XMLConfig;
            }
            set
            {
                _XMLConfig = value;
            }
        }

        public void GetPDFElement(Document document)
        {
            // NEXT_PAGE makes the content that follows start on a new page.
            document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
        }

    }
}
