using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DALMELIO.Core.Reports2
{
    /// <summary>A Row of a DataTable template: its Cell and nested Row elements.</summary>
    public class TableRow : ITableRow
    {
        public bool Recursive { get; set; }
        public List<ITableCell> RowCells { get; set; } = new List<ITableCell>();
        public string DataSource { get; set; }
        public List<ITableRow> Rows { get; set; } = new List<ITableRow>();
        public string Visible { get; set; }
        public bool ContinueIndex { get; set; }
        public int RowDataMaxIndex { get; set; }
        public string PIndexFilter { get; set; }

        public TableRow(XElement row)
        {
            // Cell and Row are looked up in the row's own namespace, so a template with a default
            // xmlns still finds them.
            XNamespace ns = row.Name.Namespace;
            DataSource = (string)row.Attribute("DataSource");
            Visible = (string)row.Attribute("Visible");
            PIndexFilter = (string)row.Attribute("PIndexFilter");
            // A missing attribute reads as false.
            Recursive = (((string)row.Attribute("Recursive")) ?? "").ToSafeBoolean(false);
            ContinueIndex = (((string)row.Attribute("ContinueIndex")) ?? "").ToSafeBoolean(false);
            foreach (var c in row.Elements(ns + "Cell"))
                RowCells.Add(new TableCell(c));
            // Nested rows are built recursively, to any depth.
            foreach (var r in row.Elements(ns + "Row"))
                Rows.Add(new TableRow(r));
        }
    }

    /// <summary>
    /// A Cell of a Row. Binding is an expression over the row's data ({column}, {$sum(path/@col)},
    /// @parameter); without one the cell's own text is shown. Attributes: Colspan, Rowspan,
    /// HorizontalAlign (left|center|right), FontSize, Border (0 for none).
    /// </summary>
    public class TableCell : ITableCell
    {
        public string Binding { get; set; }
        public XElement XMLConfig { get; set; }

        public TableCell(XElement cell)
        {
            XMLConfig = cell;
            Binding = (string)cell.Attribute("Binding");
        }

        /// <summary>
        /// A missing attribute gives an empty string rather than null, so the ToSafe conversions
        /// apply their defaults.
        /// </summary>
        string Attr(string name)
        {
            return (string)XMLConfig.Attribute(name) ?? string.Empty;
        }

        public iTextSharp.text.pdf.PdfPCell GetCell(string text, IDataSource data, TableData table)
        {
            string value = text;
            // A binding that is not a literal number from the table is read from the data.
            if (data != null && !string.IsNullOrEmpty(Binding) && text == Binding)
                value = data.GetValue(text);
            // A FontSize that is missing or not positive gives 9.
            float size = Attr("FontSize").ToSafeFloat();
            var font = new iTextSharp.text.Font(PdfChnFont.GetiTextPdfBaseFont(), size > 0 ? size : 9);
            var cell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(value ?? string.Empty, font));
            int colspan = Attr("Colspan").ToSafeInt();
            // Spans of 1 or less leave the iTextSharp default of 1.
            if (colspan > 1) cell.Colspan = colspan;
            int rowspan = Attr("Rowspan").ToSafeInt();
            if (rowspan > 1) cell.Rowspan = rowspan;
            switch ((string)XMLConfig.Attribute("HorizontalAlign"))
            {
                case "left": cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_LEFT; break;
                case "right": cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT; break;
                default: cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER; break;
            }
            cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
            // Only the exact value "0" removes the border.
            if ((string)XMLConfig.Attribute("Border") == "0")
                cell.Border = iTextSharp.text.Rectangle.NO_BORDER;
            return cell;
        }
    }

    public static class StringArray
    {
        public static string[] GetParameters(string inParam)
        {
            // Empty parts are kept: "a;;b" gives three entries, the middle one empty.
            return inParam.Split(';');
        }

        /// <summary>"30;70" gives {30, 70}; each part must be a whole number.</summary>
        public static int[] GetWidths(string widths)
        {
            string[] parts = widths.Split(';');
            int[] ret = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                ret[i] = (int)float.Parse(parts[i], System.Globalization.CultureInfo.InvariantCulture);
            return ret;
        }
    }

    /// <summary>The CJK base font used in report PDFs (STSong-Light, UniGB-UCS2-H).</summary>
    public static class PdfChnFont
    {
        static iTextSharp.text.pdf.BaseFont _font;

        public static iTextSharp.text.pdf.BaseFont GetiTextPdfBaseFont()
        {
            // The font is created on first use and the same instance is returned afterwards.
            if (_font == null)
                _font = iTextSharp.text.pdf.BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", iTextSharp.text.pdf.BaseFont.NOT_EMBEDDED);
            return _font;
        }
    }
}
