using System.Collections.Generic;

namespace DALMELIO.Core.Reports2
{
    /// <summary>A report template parameter: "@Name" in a template or data path reads Value.</summary>
    public interface IParameter
    {
        string Name { get; set; }
        string Value { get; set; }
    }

    public class Parameter : IParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A report read from a template XML by ReportPreProcessor.</summary>
    public interface IReport
    {
        string Name { get; set; }
        string Title { get; set; }
        /// <summary>The data source: the SQLite database file.</summary>
        string Connection { get; set; }
        string ConnType { get; set; }
        List<IParameter> Parameters { get; set; }
        float MarginTop { get; set; }
        float MarginBottom { get; set; }
        float MarginLeft { get; set; }
        float MarginRight { get; set; }
        /// <summary>"Portrait" or "Landscape".</summary>
        string Orientation { get; set; }
        /// <summary>A page size name of iTextSharp's PageSize (A4 when empty).</summary>
        string PageSize { get; set; }
        List<IReportItem> ReportItems { get; set; }
        PageEvents.PageEventsManger PageEvents { get; set; }
    }

    public class Report : IReport
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Connection { get; set; }
        public string ConnType { get; set; }
        public List<IParameter> Parameters { get; set; } = new List<IParameter>();
        public float MarginTop { get; set; } = 36;
        public float MarginBottom { get; set; } = 36;
        public float MarginLeft { get; set; } = 36;
        public float MarginRight { get; set; } = 36;
        public string Orientation { get; set; } = "Portrait";
        public string PageSize { get; set; } = "A4";
        public List<IReportItem> ReportItems { get; set; } = new List<IReportItem>();
        public PageEvents.PageEventsManger PageEvents { get; set; }
    }

    /// <summary>The table part of a DataTable item.</summary>
    public interface ITable
    {
        int ColumnCount { get; set; }
        int[] ColumnWidths { get; set; }
        List<ITableRow> Rows { get; set; }
        int HeaderRow { get; set; }
        int FooterRow { get; set; }
        List<IParameter> Parameters { get; set; }
    }

    /// <summary>A Cell of a table Row: its Binding is read from the row's data.</summary>
    public interface ITableCell
    {
        string Binding { get; set; }
        System.Xml.Linq.XElement XMLConfig { get; set; }
        iTextSharp.text.pdf.PdfPCell GetCell(string text, IDataSource data, TableData table);
    }
}
