/*
 * Contract for one element of a PDF report drawn with iTextSharp. Each item carries its owning
 * report, tag name, name, visibility text, XML configuration, data source name and parent data
 * source, plus an outline title with its parent PdfOutline, and it writes its output into an
 * iTextSharp Document through GetPDFElement.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Xml.Linq;

namespace DALMELIO.Core.Reports2
{
    public interface IReportItem
    {
        IReport Report { get; set; }
        /// <summary>
        /// 标签名
        /// </summary>
        string TagName { get; set; }
        /// <summary>
        /// 唯一标识
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        string Visible { get; set; }

        XElement XMLConfig { get; set; }

        /// <summary>
        /// 方法用于获取PDF元素
        /// </summary>
        void GetPDFElement(iTextSharp.text.Document document);

        string DataSourceStr { get; set; }

        IDataSource ParentDataSource { get; set; }

        string Outline { get; set; }

        PdfOutline ParentOutline { get; set; }
    }
}
