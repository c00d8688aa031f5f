using DALMELIO.ZhengCai.TongYong.TB;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// The upper-case bid price the base-info page writes into the opening table (SetBJDX).
    /// </summary>
    public class RmbWordsTests
    {
        [Theory]
        [InlineData("1234.56", "壹仟贰佰叁拾肆元伍角陆分")]
        [InlineData("1004.50", "壹仟零肆元伍角整")]
        [InlineData("100000001", "壹亿零壹元整")]
        [InlineData("10.05", "壹拾元零伍分")]
        [InlineData("0.05", "伍分")]
        [InlineData("0", "零元整")]
        [InlineData("1000100000000", "壹万零壹亿元整")]
        public void Amount_in_words(string amount, string words)
        {
            Assert.Equal(words, GConverter.ToBigRMB(amount));
        }

        [Fact]
        public void Text_that_is_no_amount_gives_nothing()
        {
            Assert.Equal("", GConverter.ToBigRMB("十元"));
        }
    }
}
