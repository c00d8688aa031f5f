using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;
using System.Collections.ObjectModel;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// 导入答疑文件 (UpdateDYPageModel.UpdateDY) takes the lot of the open project from the answer
    /// file's lot list: the one with the same lot name and code.
    /// </summary>
    [Collection("GCache")]
    public class AnswerFileTests
    {
        [Fact]
        public void Answer_lot_is_found_by_name_and_code_of_the_project()
        {
            typeof(GCache).GetProperty("Current").SetValue(null, new Model { 项目信息 = new ProjectInfo { 标包名称 = "第二包", 标包编码 = "02" } });
            var lots = new ObservableCollection<BidInfo>
            {
                new BidInfo { 标包名称 = "第一包", 标包编码 = "01" },
                new BidInfo { 标包名称 = "第二包", 标包编码 = "01" },
                new BidInfo { 标包名称 = "第二包", 标包编码 = "02" },
            };
            var answers = new UpdateDYPageModel();
            Assert.Same(lots[2], answers.checkBidInfo(lots));
            lots.RemoveAt(2);
            Assert.Null(answers.checkBidInfo(lots));
        }
    }
}
