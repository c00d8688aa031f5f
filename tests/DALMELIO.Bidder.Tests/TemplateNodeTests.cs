using DALMELIO.ZhengCai.TongYong.TB;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>The kind of a response-file node, which error counting and the editors switch on.</summary>
    public class TemplateNodeTests
    {
        [Fact]
        public void NodeWithoutFileIsWordAndHtmlIsFoundInAnyCase()
        {
            Assert.Equal(ENodeEnum.WordNode, new TemplateNode().NodeEnum());
            Assert.Equal(ENodeEnum.HtmlMark, new TemplateNode { File = "报价表.HTML", MarkNode = true }.NodeEnum());
        }
    }
}
