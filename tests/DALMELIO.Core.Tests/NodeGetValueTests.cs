using DALMELIO.Core.Util;
using System;
using System.Xml;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class NodeGetValueTests
    {
        /// <summary>
        /// What SolutionModel asks of a tender's Data.xml: "设置/是否多标段" from the root and "专业" from 设置 are child
        /// elements, read by their Value as DataModel reads them; an attribute of that name comes first.
        /// </summary>
        [Fact]
        public void GetValueReadsAChildPathsValue()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<DALMELIO><设置 地区='福建'><专业 Value='施工' /><是否多标段 Value='True' /></设置></DALMELIO>");
            var root = doc.SelectSingleNode("DALMELIO");

            Assert.True(root.GetValue("设置/是否多标段").ToSafeBoolean());
            Assert.Equal("施工", doc.SelectSingleNode("DALMELIO/设置").GetValue("专业"));
            Assert.Equal("福建", doc.SelectSingleNode("DALMELIO/设置").GetValue("地区"));
            Assert.Equal(string.Empty, root.GetValue("设置/标段划分"));
        }
    }
}
