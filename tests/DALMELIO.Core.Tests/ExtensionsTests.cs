using DALMELIO.Core.Util;
using System.Xml;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void XmlNodeHelpersReadAttributesPathsAndFormNodes()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<DALMELIO><基本信息 Required='True' 金额='12.5'><Extension><Controls Columns='2'><Header/></Controls></Extension>" +
                        "<Item/><Item/></基本信息></DALMELIO>");
            var node = doc.SelectSingleNode("DALMELIO/基本信息");
            Assert.True(node.GetValueAsBoolean("Required"));
            Assert.Equal(12.5, node.GetValueAsDouble("金额"));
            Assert.Equal(string.Empty, node.GetValue("Missing"));
            Assert.False(node.GetValueAsBoolean("Missing"));
            Assert.Equal("2", node.GetExtensionNode("Controls").GetValue("Columns"));
            Assert.NotNull(node.GetExtensionNode("Controls/Header"));
            Assert.Null(node.GetExtensionNode("Nothing"));
            Assert.Equal("/DALMELIO/基本信息", node.GetXPath());
            Assert.Equal("/DALMELIO/基本信息/Item[2]", node.SelectNodes("Item")[1].GetXPath());
        }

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
    }
}
