using System.Data;
using System.Linq;
using DALMELIO.Controls.Util;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // C5 / frmItemFail: the error list is exported into a copy of an Excel template (sheet "数据"), as MessageShow and
    // frmBQItemFail do it through OpenXmlHelper.
    public class ErrorListExportTests
    {
        static void MakeTemplate(string file)
        {
            using (var doc = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook))
            {
                var wb = doc.AddWorkbookPart();
                wb.Workbook = new Workbook();
                var ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData(new Row(new Cell { CellReference = "A1", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("错误清单")) }) { RowIndex = 1 }));
                wb.Workbook.AppendChild(new Sheets(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "数据" }));
            }
        }

        static string Text(SheetData data, string reference)
        {
            var cell = data.Descendants<Cell>().FirstOrDefault(c => c.CellReference == reference);
            return cell?.InnerText;
        }

        [Fact]
        public void MessagesAndTablesGoBelowTheHeader()
        {
            using (var dir = new TempDir())
            {
                var file = dir.File("err.xlsx");
                MakeTemplate(file);
                var table = new DataTable();
                table.Columns.Add("编码");
                table.Columns.Add("名称");
                table.Rows.Add("001", "土方");
                table.Rows.Add("002", "钢筋");

                using (var doc = SpreadsheetDocument.Open(file, true))
                {
                    for (int i = 5; i < 7; i++) OpenXmlHelper.MergeTwoCells(doc, "数据", "A" + i, "G" + i);
                    var data = OpenXmlHelper.GetFirstSheetData(doc);
                    OpenXmlHelper.CellStyleIndex = 0;
                    OpenXmlHelper.UpdateCellText(data, "A2", "制表时间：x");
                    OpenXmlHelper.UpdateCellText(data, "A5", "1．　  第一条");
                    OpenXmlHelper.UpdateCellText(data, "A6", "2．　  第二条");
                    OpenXmlHelper.ExportDataTable2Excel(table, data, 7);
                }

                using (var doc = SpreadsheetDocument.Open(file, false))
                {
                    var sheet = doc.WorkbookPart.WorksheetParts.First().Worksheet;
                    var data = sheet.GetFirstChild<SheetData>();
                    Assert.Equal("错误清单", Text(data, "A1"));
                    Assert.Equal("制表时间：x", Text(data, "A2"));
                    Assert.Equal("2．　  第二条", Text(data, "A6"));
                    Assert.Equal("编码", Text(data, "A7"));
                    Assert.Equal("名称", Text(data, "B7"));
                    Assert.Equal("钢筋", Text(data, "B9"));
                    Assert.Equal(new uint[] { 1, 2, 5, 6, 7, 8, 9 }, data.Elements<Row>().Select(r => r.RowIndex.Value).ToArray());
                    Assert.Equal(new[] { "A5:G5", "A6:G6" }, sheet.Descendants<MergeCell>().Select(m => m.Reference.Value).ToArray());
                }
            }
        }
    }
}
