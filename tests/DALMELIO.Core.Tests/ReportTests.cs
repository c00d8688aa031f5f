using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class ReportTests
    {
        /// <summary>A bill of quantities as XML, to SQLite, to a PDF table through a report template.</summary>
        [Fact]
        public void TemplateTableIsWrittenToPdf()
        {
            using (var dir = new TempDir())
            {
                var xml = dir.File("bq.xml",
                    "<工程 名称='P'><单位工程 名称='一号楼'><清单项 编码='01' 金额='10'/><清单项 编码='02' 金额='5'/></单位工程></工程>");
                var db = Path.Combine(dir.Path, "bq.db");
                // The report reads the SQLite file, not the XML, so the conversion has to succeed
                // first.
                Assert.True(SQLiteHelper.ConverXml2DB(xml, db));
                // The table's DataSource is a full element path. The row's DataSource 清单项 is read
                // under each 单位工程 record, and Outline='{名称}' gives each unit a bookmark, which the
                // /Outlines check below depends on.
                var template = dir.File("工程量清单模板.xml",
                    "<Report Name='清单' Orientation='Landscape'>" +
                    "<Text FontSize='14'>工程量清单</Text>" +
                    "<DataTable ColumnCount='3' ColumnWidths='10;30;30' HeaderRow='1' DataSource='工程/单位工程' Outline='{名称}'>" +
                    "<Row><Cell>序号</Cell><Cell>编码</Cell><Cell>金额</Cell></Row>" +
                    "<Row DataSource='清单项'><Cell Binding='No++'/><Cell Binding='{编码}'/><Cell Binding='{金额}'/></Row>" +
                    "</DataTable></Report>");

                var parameters = new List<IParameter> { new Parameter { Name = "项目名称", Value = "P" } };
                var report = new ReportPreProcessor().PreProcess(template, db, parameters, "SQLITE");
                var pdf = Path.Combine(dir.Path, "清单.pdf");
                Assert.True(new ReportController().CreatePDF(report, pdf));

                // ISO-8859-1 maps every byte to one char, so the binary PDF reads as text without
                // decoding errors.
                var text = File.ReadAllText(pdf, System.Text.Encoding.GetEncoding("ISO-8859-1"));
                Assert.StartsWith("%PDF", text);
                Assert.Contains("/Outlines", text);
            }
        }
    }
}
