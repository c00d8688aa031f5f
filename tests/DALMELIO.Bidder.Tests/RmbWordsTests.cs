using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// The base-info page writes the upper-case bid price into the opening table (BaseInfoPageModel.SetBJDX).
    /// </summary>
    [Collection("GCache")]
    public class RmbWordsTests
    {
        static string UpperCasePrice(string amount)
        {
            var rows = new ObservableCollection<BidOpening>
            {
                new BidOpening { 类型 = "投标报价（小写）", 内容 = amount },
                new BidOpening { 类型 = "投标报价（大写）", 内容 = "旧值" },
            };
            typeof(GCache).GetProperty("Current").SetValue(null, new Model { 项目信息 = new ProjectInfo(), 开标一览表 = rows });
            // The page model's constructor reads its WPF-typed properties (no PresentationCore under Mono); SetBJDX needs none.
            ((BaseInfoPageModel)FormatterServices.GetUninitializedObject(typeof(BaseInfoPageModel))).SetBJDX();
            return rows[1].内容;
        }

        [Fact]
        public void Opening_table_gets_the_price_in_words()
        {
            Assert.Equal("壹仟零肆元伍角整", UpperCasePrice("1004.50"));
            Assert.Equal("壹万零壹亿元整", UpperCasePrice("1000100000000"));
            Assert.Equal("壹拾元零伍分", UpperCasePrice("10.05"));
            Assert.Equal("", UpperCasePrice("十元"));
        }
    }
}
