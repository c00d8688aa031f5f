using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.Viewer;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// 003's file match, which GModulesManager.MatchRegion asks before the viewer opens a file.
    /// </summary>
    public class ViewerModuleTests
    {
        static GViewerRegionModule NewModule() => new GViewerRegionModule { Region = new GRegion { 专业标识 = "ZhengCaiTongYong" } };

        [Theory]
        [InlineData("采购文件")]
        [InlineData("响应文件")]
        [InlineData("答疑")]
        [InlineData("谈判文件")]
        [InlineData("磋商文件")]
        [InlineData("询价文件")]
        [InlineData("比价文件")]
        [InlineData("响应")]
        public void Accepts_each_file_kind_of_its_region(string kind)
        {
            // Each kind is packed with a one-file folder under the region ZhengCaiTongYong.
            Assert.True(NewModule().AcceptFile(Packages.MakeWithFile("ZhengCaiTongYong", kind)));
        }

        [Fact]
        public void Refuses_other_regions_and_other_kinds()
        {
            var module = NewModule();
            Assert.False(module.AcceptFile(Packages.MakeWithFile("QiTaZhuanYe", "采购文件")));
            // The region matches, but 政采文件 is not a kind the viewer accepts.
            Assert.False(module.AcceptFile(Packages.MakeWithFile("ZhengCaiTongYong", "政采文件")));
        }
    }
}
