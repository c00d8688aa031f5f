using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class ZipAndSQLiteTests
    {
        [Fact]
        public void ZipHelperPacksWithCommentAndUnpacksNestedPackages()
        {
            using (var dir = new TempDir())
            {
                dir.File("inner/GEFile/Data.xml", "<DALMELIO/>");
                var inner = Path.Combine(dir.Path, "GEFile.zip");
                // A null comment is accepted.
                Assert.True(ZipHelper.ZipFileFolderToPath(Path.Combine(dir.Path, "inner"), inner, null));
                dir.File("outer/readme.txt", "x");
                // The copy puts a zip inside the package, so unpacking must handle the nesting.
                File.Copy(inner, Path.Combine(dir.Path, "outer", "GEFile.zip"));
                var package = Path.Combine(dir.Path, "package.GTB7");
                // CheckZip accepts this package despite its .GTB7 extension and refuses the text
                // file below.
                Assert.True(ZipHelper.ZipFileFolderToPath(Path.Combine(dir.Path, "outer"), package, "[Approved]\r\nApproved=false"));

                Assert.True(ZipHelper.CheckZip(package));
                Assert.False(ZipHelper.CheckZip(Path.Combine(dir.Path, "outer", "readme.txt")));
                var comment = ZipHelper.ReadZipFileComment(package);
                Assert.Equal("[Approved]\r\nApproved=false", comment);
                // The bid viewer reads the approval flag from the comment as an INI file.
                var ini = dir.File("Approved.ini", comment);
                Assert.Equal("false", IniFileHelper.ContentValue("Approved", "Approved", ini));

                var to = Path.Combine(dir.Path, "unpacked");
                // The path below has GEFile twice: the package's GEFile.zip unpacks to folder
                // GEFile, and that zip itself held folder GEFile.
                ZipHelper.UnZipFile(package, to);
                Assert.True(File.Exists(Path.Combine(to, "readme.txt")));
                // A zip inside the package is unpacked into a folder of its name.
                Assert.True(File.Exists(Path.Combine(to, "GEFile", "GEFile", "Data.xml")));
            }
        }

        [Fact]
        public void XmlIsConvertedToTablesAndReadBack()
        {
            using (var dir = new TempDir())
            {
                var xml = dir.File("bq.xml",
                    "<工程 名称='P'><单位工程 名称='一号楼'><清单项 编码='01' 金额='10'/><清单项 编码='02' 金额='5'/></单位工程>" +
                    "<单位工程 名称='二号楼'><清单项 编码='03' 金额='7'/></单位工程></工程>");
                var db = Path.Combine(dir.Path, "bq.db");

                Assert.True(SQLiteHelper.ConverXml2DB(xml, db));
                // Each element path becomes a table named by the full path, with the attributes as
                // columns.
                Assert.True(SQLiteHelper.ExistsTable(db, "工程/单位工程/清单项"));
                // The table name holds slashes, so it is quoted.
                var rows = SQLiteHelper.ExecuteQuery(db, "select 编码, 金额 from \"工程/单位工程/清单项\" order by 编码");
                Assert.Equal(3, rows.Rows.Count);
                Assert.Equal("02", rows.Rows[1]["编码"]);

                // Report data: the items of each unit are read under the unit's record.
                var conn = new DBConnHelper(db, new List<IParameter>(), "SQLITE");
                // With a null parent, the path is read from the root. With a parent record, a
                // relative path reads only that record's children: 一号楼 has 2 of the 3 items.
                var units = conn.CreateListDataSource("工程/单位工程", null);
                Assert.Equal(2, units.Count);
                var items = conn.CreateListDataSource("清单项", units[0]);
                Assert.Equal(2, items.Count);
                Assert.Equal("01", items[0].GetValue("{编码}"));
                // The predicate compares 编码 with '01': 02 and 03 pass, giving 2 of 3.
                var filtered = conn.CreateListDataSource("工程/单位工程/清单项[@编码 > '01']", null);
                Assert.Equal(2, filtered.Count);
            }
        }
    }
}
