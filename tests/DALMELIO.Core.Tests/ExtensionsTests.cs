using DALMELIO.Core.Util;
using System.Xml;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void CombineAddsMissingNodesAndKeepsExistingValues()
        {
            var bidder = new XmlDocument();
            bidder.LoadXml("<DALMELIO><设置 地区='福建'/><投标 Value='mine'/></DALMELIO>");
            var tender = new XmlDocument();
            tender.LoadXml("<DALMELIO><设置 地区='厦门' 行业='房建市政'/><投标 Value='theirs'/><招标 Value='t'><项目 名称='P'/></招标></DALMELIO>");

            Extensions.Combine(bidder, tender);

            Assert.Equal("福建", bidder.SelectSingleNode("DALMELIO/设置/@地区").Value);
            Assert.Equal("房建市政", bidder.SelectSingleNode("DALMELIO/设置/@行业").Value);
            Assert.Equal("mine", bidder.SelectSingleNode("DALMELIO/投标/@Value").Value);
            Assert.Equal("P", bidder.SelectSingleNode("DALMELIO/招标/项目/@名称").Value);
        }

        /// <summary>GetMD5 gives two hex digits a byte, as the standard MD5 text of the UTF-16 bytes.</summary>
        [Fact]
        public void MD5TextKeepsLeadingZeros()
        {
            Assert.Equal("ce1473cf80c6b3fda8e3dfc006adc315", MD5Helper.GetMD5("abc"));
        }

        /// <summary>DotLiquidHelper.Run renders the template in the file it is given.</summary>
        [Fact]
        public void LiquidTemplateIsReadFromItsFile()
        {
            using (var dir = new TempDir())
            {
                var file = dir.File("t.liquid", "投标函{% if true %}已填写{% endif %}");
                Assert.Equal("投标函已填写", DotLiquidHelper.Run(file, new DALMELIO.Core.ViewModels.ViewModel()));
            }
        }
    }
}
