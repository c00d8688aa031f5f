using System;
using System.Data;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace DALMELIO.Controls.Util
{
    /// <summary>
    /// Writes cells of an Excel (OpenXml) sheet: the error-list exports of the message windows fill a copied template.
    /// </summary>
    public static class OpenXmlHelper
    {
        /// <summary>
        /// Style index given to every cell written afterwards (0 keeps the sheet's default).
        /// </summary>
        public static uint CellStyleIndex { get; set; }

        /// <summary>
        /// SheetData of the sheet named sheetName, or of the first sheet when no name is given.
        /// </summary>
        public static SheetData GetFirstSheetData(SpreadsheetDocument document, string sheetName = null)
        {
            var worksheet = GetWorksheet(document, sheetName);
            return worksheet?.GetFirstChild<SheetData>();
        }

        /// <summary>
        /// Merges the range cell1:cell2 on the named sheet (the first sheet when the name is not found).
        /// </summary>
        public static void MergeTwoCells(SpreadsheetDocument document, string sheetName, string cell1Name, string cell2Name)
        {
            var worksheet = GetWorksheet(document, sheetName) ?? GetWorksheet(document, null);
            if (worksheet == null) return;
            var reference = cell1Name + ":" + cell2Name;
            var mergeCells = worksheet.Elements<MergeCells>().FirstOrDefault();
            if (mergeCells == null)
            {
                mergeCells = new MergeCells();
                // MergeCells follows SheetData (and SheetCalcPr/SheetProtection/... when present).
                OpenXmlElement after = worksheet.Elements<SheetData>().FirstOrDefault();
                foreach (var name in new[] { "sheetCalcPr", "sheetProtection", "protectedRanges", "scenarios", "autoFilter", "sortState", "dataConsolidate", "customSheetViews" })
                {
                    var e = worksheet.ChildElements.FirstOrDefault(c => c.LocalName == name);
                    if (e != null) after = e;
                }
                worksheet.InsertAfter(mergeCells, after);
            }
            if (mergeCells.Elements<MergeCell>().Any(m => m.Reference == reference)) return;
            mergeCells.Append(new MergeCell { Reference = new StringValue(reference) });
            mergeCells.Count = (uint)mergeCells.Elements<MergeCell>().Count();
            worksheet.Save();
        }

        /// <summary>
        /// Sets the text of one cell (e.g. "A2"), creating its row and cell when missing.
        /// </summary>
        public static void UpdateCellText(SheetData sheetData, string cellReference, string text)
        {
            var cell = GetOrCreateCell(sheetData, cellReference);
            cell.DataType = CellValues.InlineString;
            cell.CellValue = null;
            cell.RemoveAllChildren<InlineString>();
            cell.AppendChild(new InlineString(new Text(text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve }));
            if (CellStyleIndex > 0) cell.StyleIndex = CellStyleIndex;
        }

        /// <summary>
        /// Writes the table from row startRow: the column names first, then one row per data row, from column A.
        /// </summary>
        public static void ExportDataTable2Excel(DataTable table, SheetData sheetData, int startRow)
        {
            if (table == null) return;
            int rowIndex = startRow;
            for (int c = 0; c < table.Columns.Count; c++)
                UpdateCellText(sheetData, ColumnName(c) + rowIndex, table.Columns[c].Caption ?? table.Columns[c].ColumnName);
            foreach (DataRow row in table.Rows)
            {
                rowIndex++;
                for (int c = 0; c < table.Columns.Count; c++)
                    UpdateCellText(sheetData, ColumnName(c) + rowIndex, Convert.ToString(row[c]));
            }
        }

        static Worksheet GetWorksheet(SpreadsheetDocument document, string sheetName)
        {
            var workbookPart = document.WorkbookPart;
            var sheets = workbookPart.Workbook.Sheets.Elements<Sheet>();
            var sheet = string.IsNullOrEmpty(sheetName) ? sheets.FirstOrDefault() : sheets.FirstOrDefault(s => s.Name == sheetName);
            if (sheet == null) return null;
            return ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet;
        }

        static string ColumnName(int index)
        {
            string name = string.Empty;
            index++;
            while (index > 0)
            {
                int m = (index - 1) % 26;
                name = (char)('A' + m) + name;
                index = (index - 1) / 26;
            }
            return name;
        }

        static Cell GetOrCreateCell(SheetData sheetData, string cellReference)
        {
            string columnName = new string(cellReference.TakeWhile(char.IsLetter).ToArray());
            uint rowIndex = uint.Parse(cellReference.Substring(columnName.Length));

            var row = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex != null && r.RowIndex.Value == rowIndex);
            if (row == null)
            {
                row = new Row { RowIndex = rowIndex };
                var next = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex != null && r.RowIndex.Value > rowIndex);
                if (next != null) sheetData.InsertBefore(row, next); else sheetData.Append(row);
            }

            var cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference != null && c.CellReference.Value == cellReference);
            if (cell == null)
            {
                cell = new Cell { CellReference = cellReference };
                var next = row.Elements<Cell>().FirstOrDefault(c => c.CellReference != null && CompareColumn(c.CellReference.Value, cellReference) > 0);
                if (next != null) row.InsertBefore(cell, next); else row.Append(cell);
            }
            return cell;
        }

        static int CompareColumn(string ref1, string ref2)
        {
            string c1 = new string(ref1.TakeWhile(char.IsLetter).ToArray());
            string c2 = new string(ref2.TakeWhile(char.IsLetter).ToArray());
            return c1.Length != c2.Length ? c1.Length.CompareTo(c2.Length) : string.CompareOrdinal(c1, c2);
        }
    }
}
