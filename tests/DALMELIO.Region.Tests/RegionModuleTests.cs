using System;
using DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB;
using Xunit;

namespace DALMELIO.Region.Tests
{
    /// <summary>
    /// Region module 001 under Mono. Module holds a WPF Viewer field and ServiceManager a WPF
    /// MainWindow, so neither type loads here; the tests go through the rules the jobs rest on.
    /// </summary>
    public class RegionModuleTests
    {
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
