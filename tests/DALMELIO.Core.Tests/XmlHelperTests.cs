using DALMELIO.Core.Util;
using System.Data;
using Xunit;

namespace DALMELIO.Core.Tests
{
    /// <summary>The checks an imported bill of quantities goes through.</summary>
    public class XmlHelperTests
    {
        const string Xsd =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>" +
            "<xs:element name='工程'><xs:complexType><xs:sequence>" +
            "<xs:element name='清单项' maxOccurs='unbounded'><xs:complexType>" +
            "<xs:attribute name='编码' type='xs:string' use='required'/>" +
            "<xs:attribute name='数量' type='xs:decimal' use='required'/>" +
            "</xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>";

        [Fact]
        public void SchemaCheckPassesGoodDataAndReportsBadData()
        {
            using (var dir = new TempDir())
            {
                var xsd = dir.File("a.xsd", Xsd);
                var good = dir.File("good.xml", "<工程><清单项 编码='01' 数量='2'/></工程>");
                var bad = dir.File("bad.xml", "<工程><清单项 编码='01' 数量='two'/></工程>");
                string msg = null;
                Assert.True(XmlHelper.CheckXmlValidate(good, xsd, ref msg));
                Assert.False(XmlHelper.CheckXmlValidate(bad, xsd, ref msg));
                Assert.Contains("Err:", msg);
                Assert.False(XmlHelper.CheckXmlValidate(dir.Path + "/missing.xml", xsd, ref msg));
            }
        }

        [Fact]
        public void DuplicateKeysNegativeValuesAndItemCountAreFound()
        {
            using (var dir = new TempDir())
            {
                var good = dir.File("good.xml", "<工程><单位工程><清单项 编码='01' 数量='2'/><清单项 编码='02' 数量='3'/></单位工程></工程>");
                var dup = dir.File("dup.xml", "<工程><单位工程><清单项 编码='01' 数量='2'/><清单项 编码='01' 数量='3'/></单位工程></工程>");
                var neg = dir.File("neg.xml", "<工程><单位工程><清单项 编码='01' 数量='-2'/></单位工程></工程>");
                var zero = dir.File("zero.xml", "<工程><单位工程><清单项 编码='01' 数量='0'/></单位工程></工程>");

                string msg = string.Empty;
                Assert.True(XmlHelper.CheckKeyRepeat(good, "", "工程", "清单项", "编码", ref msg));
                msg = string.Empty;
                Assert.False(XmlHelper.CheckKeyRepeat(dup, "", "工程", "清单项", "编码", ref msg));
                Assert.Equal("编码重复！", msg);

                msg = string.Empty;
                Assert.True(XmlHelper.CheckNegative(good, "工程", "清单项", "编码", "数量", "0", ref msg));
                msg = string.Empty;
                Assert.False(XmlHelper.CheckNegative(neg, "工程", "清单项", "编码", "数量", "", ref msg));
                Assert.Contains("不能小于0", msg);
                // Zero is refused only when asked ("0").
                msg = string.Empty;
                Assert.True(XmlHelper.CheckNegative(zero, "工程", "清单项", "编码", "数量", "", ref msg));
                Assert.False(XmlHelper.CheckNegative(zero, "工程", "清单项", "编码", "数量", "0", ref msg));

                msg = string.Empty;
                Assert.True(XmlHelper.CheckMainQutityCount(good, "工程", "清单项", "编码", "", 0, 5, ref msg));
            }
        }

        [Fact]
        public void CostItemsAreComparedWithTheTemplate()
        {
            using (var dir = new TempDir())
            {
                var template = dir.File("tpl.xml", "<Root><费用汇总><费用项 名称='分部分项' 费率='100'/><费用项 名称='税金' 费率='9'/></费用汇总></Root>");
                var good = dir.File("good.xml", "<工程><单位工程 单位工程名称='一号楼'><费用汇总><费用项 名称='分部分项' 费率='100'/><费用项 名称='税金' 费率='9'/></费用汇总></单位工程></工程>");
                var bad = dir.File("bad.xml", "<工程><单位工程 单位工程名称='一号楼'><费用汇总><费用项 名称='分部分项' 费率='100'/><费用项 名称='税金' 费率='3'/></费用汇总></单位工程></工程>");
                var shortList = dir.File("short.xml", "<工程><单位工程 单位工程名称='一号楼'><费用汇总><费用项 名称='分部分项' 费率='100'/></费用汇总></单位工程></工程>");

                string msg = string.Empty;
                var errors = ErrorTable();
                Assert.True(XmlHelper.CheckCostAggregation(good, template, "工程", "", "费用汇总", "", "单位工程", "", "名称|费率", ref msg, ref errors));

                errors = ErrorTable();
                msg = string.Empty;
                Assert.False(XmlHelper.CheckCostAggregation(bad, template, "工程", "", "费用汇总", "", "单位工程", "", "名称|费率", ref msg, ref errors));
                Assert.Equal("3", errors.Rows[0]["费率"]);
                Assert.Equal("一号楼", errors.Rows[0]["所在单位工程名称"]);

                errors = ErrorTable();
                msg = string.Empty;
                Assert.False(XmlHelper.CheckCostAggregation(shortList, template, "工程", "", "费用汇总", "", "单位工程", "", "名称|费率", ref msg, ref errors));
                Assert.Contains("清单数量与标准模板不匹配", msg);
            }
        }

        [Fact]
        public void StructureCheckAcceptsAnUnchangedBill()
        {
            using (var dir = new TempDir())
            {
                const string bill = "<工程><单位工程 名称='一号楼'><清单项 名称='土方开挖'/></单位工程><单位工程 名称='二号楼'><清单项 名称='土方开挖'/></单位工程></工程>";
                var tender = dir.File("tender.xml", bill);
                var bid = dir.File("bid.xml", bill);
                var changed = dir.File("changed.xml", bill.Replace("二号楼", "三号楼"));
                string msg = string.Empty;
                Assert.True(XmlHelper.CheckTheStructureConsistent(bid, tender, "工程", "单位工程,清单项", "名称,名称", ref msg), msg);
                Assert.False(XmlHelper.CheckTheStructureConsistent(changed, tender, "工程", "单位工程,清单项", "名称,名称", ref msg));
            }
        }

        /// <summary>A bid row is compared with the tender row of its keys; a key the rows lack fails the comparison, as no row is matched by it.</summary>
        [Fact]
        public void BidRowsAreComparedWithTheTenderRowOfTheirKeys()
        {
            var tender = BillTable();
            tender.Rows.Add("一号楼", "010101", "清单1", "10");
            tender.Rows.Add("一号楼", "010102", "清单1", "20");
            var bid = BillTable();
            bid.Rows.Add("一号楼", "010102", "清单1", "20");
            var errors = tender.Clone();
            string msg = string.Empty;
            Assert.True(XmlHelper.CompareTable(tender, bid, "数量", "项目编码", "所属清单", "清单项", ref errors, ref msg), msg);
            Assert.False(XmlHelper.CompareTable(tender, bid, "数量", "项目编码", "", "清单项", ref errors, ref msg));
            Assert.DoesNotContain("未匹配", msg);
        }

        static DataTable BillTable()
        {
            var t = new DataTable();
            foreach (var c in new[] { "单项工程名称", "项目编码", "所属清单", "数量" })
                t.Columns.Add(c);
            return t;
        }

        static DataTable ErrorTable()
        {
            var t = new DataTable();
            foreach (var c in new[] { "名称", "费率", "错误信息", "所在单位工程名称", "错误类型" })
                t.Columns.Add(c);
            return t;
        }
    }
}
