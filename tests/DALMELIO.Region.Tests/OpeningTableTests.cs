using System.Collections.ObjectModel;
using System.Linq;
using DALMELIO.Framework;
using DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB;
using Xunit;

namespace DALMELIO.Region.Tests
{
    /// <summary>001's opening table through the module's own page model.</summary>
    public class OpeningTableTests
    {
        class Row : BidOpening
        {
            public string Check() { return ValidateExpr("内容"); }
        }

        [Fact]
        public void OpeningTable_FillsBidderNameAndPriceInWords()
        {
            var rows = new ObservableCollection<BidOpening>
            {
                new Row { 类型 = "投标单位名称", 列名称 = "投标人名称" },
                new Row { 类型 = "投标报价（小写）", 列名称 = "投标报价（小写）", 内容 = "1004.50" },
                new Row { 类型 = "投标报价（大写）", 列名称 = "投标报价（大写）" },
            };
            var model = new Model { 投标信息 = new BidderInfo { 是否联合体投标 = "否", 投标单位名称 = "示例单位乙" }, 开标一览表 = rows };
            typeof(GCache).GetProperty("Current").SetValue(null, model);

            // The page binds 开标一览表; the two computed rows are filled from the bidder and the lower-case price.
            var shown = new BidOpeningPageModel().开标一览表;
            Assert.Equal("示例单位乙", shown[0].内容);
            Assert.Equal("壹仟零肆元伍角整", shown[2].内容);
            Assert.All(shown.Cast<Row>(), r => Assert.Equal("", r.Check()));

            // A consortium bids under its lead member's name.
            model.投标信息.是否联合体投标 = "是";
            model.投标信息.联合体列表 = new ObservableCollection<ConsortiumBid> { new ConsortiumBid { 角色 = "成员", 单位名称 = "乙" }, new ConsortiumBid { 角色 = "牵头人", 单位名称 = "甲" } };
            Assert.Equal("甲", new BidOpeningPageModel().开标一览表[0].内容);
        }
    }
}
