using System;
using System.IO;
using DALMELIO.PrivoNia.Common;
using DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB;
using Xunit;

namespace DALMELIO.Region.Tests
{
    /// <summary>
    /// Region module 001 under Mono. Module holds a WPF Viewer field and ServiceManager a WPF
    /// MainWindow, so neither type loads here; the tests go through the rules the jobs rest on.
    /// </summary>
    public class RegionModuleTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "region-tests-" + Guid.NewGuid().ToString("N"));

        public RegionModuleTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        string Envelope(string name, string root, string version, string tag)
        {
            var file = Path.Combine(dir, name);
            File.WriteAllText(file, $"<?xml version=\"1.0\" encoding=\"utf-8\"?><{root}><FileVersion>{version}</FileVersion><FileTag>{tag}</FileTag><ZBFileContent /></{root}>");
            return file;
        }

        /// <summary>What AcceptAndVerifyZBFile and the workbench version gates read.</summary>
        [Fact]
        public void TenderEnvelope_GivesVersionAndTag_AndProjectVersionGates()
        {
            var zb = Envelope("a.qgcnzf", "ZBFile", "3.0", "全过程工程咨询");
            var dy = Envelope("b.qgcncf", "DYFile", "2.9", "全过程工程咨询");
            Assert.Equal("3.0", PrivoNiaCommon.GetZBVersion(zb));
            Assert.Equal("2.9", PrivoNiaCommon.GetZBVersion(dy));
            Assert.Equal("全过程工程咨询", PrivoNiaCommon.GetZBFile(zb));
            Assert.Equal("", PrivoNiaCommon.GetZBFile(dy));
            Assert.Equal("全过程工程咨询", PrivoNiaCommon.GetDYFile(dy));

            Assert.True(PrivoNiaCommon.ProjectCanOpen("7.8.1.0", "7.8.2.0"));
            Assert.False(PrivoNiaCommon.ProjectCanOpen("7.9.0.0", "7.8.2.0"));
            Assert.True(PrivoNiaCommon.CanOpenLowVersionProject("7.1.0.0", "7.8.2.0"));
            Assert.False(PrivoNiaCommon.CanOpenLowVersionProject("6.5.0.0", "7.8.2.0"));
        }

        /// <summary>PriceItem's own rule, called directly: NotifyModel.Validate logs through ServiceManager.</summary>
        class PriceRow : PriceItem
        {
            public string Check(string column) { return ValidateExpr(column); }
        }

        [Fact]
        public void PriceItem_ValidatesContentByQuoteMode()
        {
            Func<string, string, int> errors = (mode, value) =>
                string.IsNullOrEmpty(new PriceRow { 报价方式 = mode, 列内容 = value }.Check("列内容")) ? 0 : 1;

            Assert.Equal(0, errors("金额报价", "1234567890123.45"));
            Assert.Equal(1, errors("金额报价", "12.345"));
            Assert.Equal(1, errors("金额报价", "-1"));
            Assert.Equal(1, errors("金额报价", ""));
            Assert.Equal(0, errors("下浮率报价", "95.50"));
            Assert.Equal(1, errors("折扣率报价", "100.01"));
            Assert.Equal(0, errors("其他方式报价", new string('字', 2000)));
            Assert.Equal(1, errors("其他方式报价", new string('字', 2001)));
            Assert.Equal(0, errors(null, ""));
        }
    }
}
