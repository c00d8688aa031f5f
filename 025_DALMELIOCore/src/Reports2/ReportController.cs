using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DALMELIO.Core.Reports2
{
    /// <summary>
    /// Reads a report template: root attributes Name, Title, Orientation (Portrait|Landscape),
    /// PageSize (A4, A3, ...), MarginTop/Bottom/Left/Right; child items DataTable (TableData),
    /// Text (a paragraph, its text or Binding read from the report's DataSource) and PageBreak.
    /// </summary>
    public class ReportPreProcessor : IReportPreProcessor
    {
        public IReport PreProcess(string templatePath, string conn, List<IParameter> parameters, string connType)
        {
            // A missing or malformed template throws out of PreProcess, which does not catch.
            var root = XDocument.Load(templatePath).Root;
            var report = new Report
            {
                Connection = conn,
                ConnType = connType,
                Parameters = parameters ?? new List<IParameter>(),
                Name = (string)root.Attribute("Name"),
                Title = (string)root.Attribute("Title"),
            };
            // An attribute that is left out keeps the Report default (Portrait, A4, 36).
            if (root.Attribute("Orientation") != null) report.Orientation = (string)root.Attribute("Orientation");
            if (root.Attribute("PageSize") != null) report.PageSize = (string)root.Attribute("PageSize");
            if (root.Attribute("MarginTop") != null) report.MarginTop = ((string)root.Attribute("MarginTop")).ToSafeFloat();
            if (root.Attribute("MarginBottom") != null) report.MarginBottom = ((string)root.Attribute("MarginBottom")).ToSafeFloat();
            if (root.Attribute("MarginLeft") != null) report.MarginLeft = ((string)root.Attribute("MarginLeft")).ToSafeFloat();
            if (root.Attribute("MarginRight") != null) report.MarginRight = ((string)root.Attribute("MarginRight")).ToSafeFloat();
            // Items keep template order. Unknown element names are skipped.
            foreach (var e in root.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "DataTable":
                        // Each item holds the report so it can later reach Connection and
                        // Parameters.
                        report.ReportItems.Add(new TableData(e, report));
                        break;
                    case "Text":
                        report.ReportItems.Add(new TextItem(e, report));
                        break;
                    case "PageBreak":
                        report.ReportItems.Add(new PageBreakItem(e, report));
                        break;
                }
            }
            return report;
        }
    }

    /// <summary>Writes a report to a PDF file through iTextSharp.</summary>
    public class ReportController : IReportController
    {
        /// <summary>
        /// Writes one table as a PDF: its TableName as the title, the column names as the header row
        /// (020's 答疑对比表 export).
        /// </summary>
        public bool ConvertToPDF(string outputPdf, System.Data.DataTable table)
        {
            // These are the same page and margins as the Report defaults.
            var document = new Document(PageSize.A4, 36, 36, 36, 36);
            try
            {
                using (var fs = new FileStream(outputPdf, FileMode.Create, FileAccess.Write))
                {
                    // The writer must be attached before Open, or the document has nothing to
                    // write to.
                    PdfWriter.GetInstance(document, fs);
                    document.Open();
                    var font = new Font(PdfChnFont.GetiTextPdfBaseFont(), 10);
                    var title = new Paragraph(table.TableName ?? string.Empty, new Font(PdfChnFont.GetiTextPdfBaseFont(), 14));
                    title.Alignment = Element.ALIGN_CENTER;
                    title.SpacingAfter = 10;
                    document.Add(title);
                    // HeaderRows = 1 repeats the column-name row at the top of every page.
                    var pdfTable = new PdfPTable(table.Columns.Count) { WidthPercentage = 100, HeaderRows = 1 };
                    foreach (System.Data.DataColumn column in table.Columns)
                        pdfTable.AddCell(new PdfPCell(new Phrase(column.ColumnName, font)));
                    foreach (System.Data.DataRow row in table.Rows)
                        foreach (System.Data.DataColumn column in table.Columns)
                            pdfTable.AddCell(new PdfPCell(new Phrase(row[column].ToSafeString(), font)));
                    document.Add(pdfTable);
                    // The document is closed inside the using, so it is finished while the file
                    // stream is still open.
                    document.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and returned as false. FileMode.Create has already
                // truncated or created the file, so a partial file may remain.
                GEB7Logger.Error("ConvertToPDF:", ex);
                return false;
            }
        }

        public bool CreatePDF(IReport report, string outputPdf)
        {
            Rectangle size = PageSize.A4;
            if (!string.IsNullOrEmpty(report.PageSize))
            {
                // An unknown name finds no field, and the page stays A4.
                var f = typeof(PageSize).GetField(report.PageSize.ToUpperInvariant());
                if (f != null) size = (Rectangle)f.GetValue(null);
            }
            // The match is case-sensitive. Rotate swaps width and height, so A4 595×842 becomes
            // 842×595.
            if (report.Orientation == "Landscape")
                size = size.Rotate();
            // Document takes the margins in the order left, right, top, bottom.
            var document = new Document(size, report.MarginLeft, report.MarginRight, report.MarginTop, report.MarginBottom);
            try
            {
                using (var fs = new FileStream(outputPdf, FileMode.Create, FileAccess.Write))
                {
                    var writer = PdfWriter.GetInstance(document, fs);
                    // An existing manager is reused, so events registered before this call still
                    // receive pages.
                    if (report.PageEvents == null)
                        report.PageEvents = new PageEvents.PageEventsManger();
                    report.PageEvents.PagePdfWriter = writer;
                    // This is set before Open, so OnOpenDocument reaches the events.
                    writer.PageEvent = report.PageEvents;
                    document.Open();
                    var rootOutline = writer.DirectContent.RootOutline;
                    foreach (var item in report.ReportItems)
                    {
                        // Every item's outline entries hang under the document's root outline.
                        item.ParentOutline = rootOutline;
                        item.GetPDFElement(document);
                    }
                    document.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("CreatePDF:", ex);
                return false;
            }
        }
    }

    /// <summary>A Text item: the element's text, or its Binding read from its DataSource.</summary>
    public class TextItem : ITextItem
    {
        public TextItem(XElement e, IReport report)
        {
            Report = report;
            XMLConfig = e;
            TagName = e.Name.LocalName;
            Name = (string)e.Attribute("Name");
            Visible = (string)e.Attribute("Visible");
            DataSourceStr = (string)e.Attribute("DataSource");
            Outline = (string)e.Attribute("Outline");
            Text = e.Value;
        }

        public IReport Report { get; set; }
        public string TagName { get; set; }
        public string Name { get; set; }
        public string Visible { get; set; }
        public XElement XMLConfig { get; set; }
        public string DataSourceStr { get; set; }
        public IDataSource ParentDataSource { get; set; }
        public string Outline { get; set; }
        public PdfOutline ParentOutline { get; set; }
        public string Text { get; set; }

        public void GetPDFElement(Document document)
        {
            var data = ParentDataSource;
            // The item's own DataSource is resolved under the parent record; without one, the
            // parent's data is used.
            if (!string.IsNullOrEmpty(DataSourceStr))
                data = new DBConnHelper(Report.Connection, Report.Parameters, Report.ConnType).CreateDataSource(DataSourceStr, ParentDataSource);
            string text = Text;
            var binding = (string)XMLConfig.Attribute("Binding");
            // A Binding with no data falls back to the element's text.
            if (!string.IsNullOrEmpty(binding) && data != null)
                text = data.GetValue(binding);
            // A FontSize that is missing, non-numeric or not positive gives 12.
            float size = (((string)XMLConfig.Attribute("FontSize")) ?? "").ToSafeFloat();
            var p = new Paragraph(text ?? string.Empty, new Font(PdfChnFont.GetiTextPdfBaseFont(), size > 0 ? size : 12));
            // The match is case-sensitive. Anything other than "left" or "right", including no
            // attribute, centers the text.
            switch ((string)XMLConfig.Attribute("Align"))
            {
                case "left": p.Alignment = Element.ALIGN_LEFT; break;
                case "right": p.Alignment = Element.ALIGN_RIGHT; break;
                default: p.Alignment = Element.ALIGN_CENTER; break;
            }
            document.Add(p);
        }
    }

    /// <summary>A PageBreak item: starts a new page.</summary>
    public class PageBreakItem : IReportItem
    {
        public PageBreakItem(XElement e, IReport report)
        {
            Report = report;
            XMLConfig = e;
            TagName = e.Name.LocalName;
        }

        public IReport Report { get; set; }
        public string TagName { get; set; }
        public string Name { get; set; }
        public string Visible { get; set; }
        public XElement XMLConfig { get; set; }
        public string DataSourceStr { get; set; }
        public IDataSource ParentDataSource { get; set; }
        public string Outline { get; set; }
        public PdfOutline ParentOutline { get; set; }

        public void GetPDFElement(Document document)
        {
            document.NewPage();
        }
    }
}
