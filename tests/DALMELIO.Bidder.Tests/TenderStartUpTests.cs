using DALMELIO.Framework;
using DALMELIO.Tender;
using System.IO;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// The tender start page lists only tender projects from the shared recent list.
    /// </summary>
    public class TenderStartUpTests
    {
        [Fact]
        public void Recent_list_keeps_only_tender_projects()
        {
            var dir = Packages.NewDir();
            var bid = Path.Combine(dir, "bid.GTB7");
            var tender = Path.Combine(dir, "tender.GZB7");
            File.WriteAllText(bid, "");
            File.WriteAllText(tender, "");
            RecentlyLogHelper.Solution.AddRecently(bid);
            RecentlyLogHelper.Solution.AddRecently(tender);
            var model = new StartUpPageModel();
            Assert.Contains(tender, model.RecentlyUsedSlns);
            Assert.DoesNotContain(bid, model.RecentlyUsedSlns);
        }
    }
}
