using System;
using System.IO;
using DALMELIO.Core.ViewModels;
using DALMELIO.ViewModels;
using Xunit;

// The tender check unpacks into one fixed folder under the temp path; tests that run it must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALMELIO.Shell.Tests
{
    public class TenderTempFolderTests
    {
        /// <summary>
        /// New bid: the tender SolutionModel unpacks (CheckZBFile, as InitMulSelection and CreateTB do) is the one
        /// TempDataModel then reads, so the lot question (设置/是否多标段) is answered from the chosen tender.
        /// </summary>
        [Fact]
        public void TempDataModelReadsTheTenderTheCheckUnpacked()
        {
            var dir = Path.Combine(Path.GetTempPath(), "shelltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var file = Path.Combine(dir, "two-lots.GZB7");
                ShellStartTests.MakeTenderFile(file, true, "<设置><专业 Value=\"施工\" /><是否多标段 Value=\"True\" /></设置>");

                string msg = "";
                bool bim = false;
                Assert.True(SolutionModel.CheckZBFile(file, ref msg, ref bim), msg);
                TempDataModel.ReLoad();

                Assert.Equal("True", new TempDataModel("设置").GetValueAsString("是否多标段"));
                Assert.Equal("施工", new TempDataModel("设置").GetValueAsString("专业"));
            }
            finally
            {
                Directory.Delete(dir, true);
                var unpacked = Path.Combine(Path.GetTempPath(), "ZBTempFile");
                if (Directory.Exists(unpacked))
                    Directory.Delete(unpacked, true);
            }
        }
    }
}
