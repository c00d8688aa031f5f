/*
 * Each report element knows its IReport, its XML configuration, string-encoded data source and
 * parameters, string visibility, parent data source and outline under a parent PdfOutline.
 * GetPDFElement receives the iText layout Document being built.
 */
using System.Xml.Linq;
using iText.Layout;
using iText.Kernel.Pdf;

namespace DALMELIO.Framework
{
    public interface  IReportItem
    {
        IReport Report { get; set; }
        string TagName { get; set; }
        string Name { get; set; }
        string Visible { get; set; }//True|False

        XElement XMLConfig { get; set; }
        void GetPDFElement(Document  document);
        // 此处非常重要，获取数据源
        string DataSourceStr { get; set; }
        

        string ParametersStr { get; set; }
        
        IDataSource ParentDataSource { get; set; }
        string Outline { get; set; }
        PdfOutline ParentOutline { get; set; }

    }
}
