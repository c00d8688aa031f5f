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

            // Combine fills bidder from tender without overwriting. Missing nodes (招标/项目) and
            // missing attributes (行业) are added, while attributes bidder already holds keep
            // bidder's value (地区 stays 福建, Value stays mine).
            Extensions.Combine(bidder, tender);

            Assert.Equal("福建", bidder.SelectSingleNode("DALMELIO/设置/@地区").Value);
            Assert.Equal("房建市政", bidder.SelectSingleNode("DALMELIO/设置/@行业").Value);
            Assert.Equal("mine", bidder.SelectSingleNode("DALMELIO/投标/@Value").Value);
            Assert.Equal("P", bidder.SelectSingleNode("DALMELIO/招标/项目/@名称").Value);
        }
    }
}
