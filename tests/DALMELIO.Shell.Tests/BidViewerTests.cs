using System;
using System.IO;
using System.Text;
using DALMELIO.BidViewer;
using Ionic.Zip;
using Xunit;

namespace DALMELIO.Shell.Tests
{
    public class BidViewerTests
    {
        /// <summary>
        /// Opening a package first reads its zip comment: [Approved]Approved=false turns on look mode;
        /// a file that is not a zip is refused.
        /// </summary>
        [Fact]
        public void PackageCommentDecidesLookMode()
        {
            var dir = Path.Combine(Path.GetTempPath(), "shelltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var approved = Path.Combine(dir, "a.GTB7");
                MakePackage(approved, "[Approved]\r\nApproved=true");
                var notApproved = Path.Combine(dir, "b.GTB7");
                MakePackage(notApproved, "[Approved]\r\nApproved=false");
                var notZip = Path.Combine(dir, "c.GTB7");
                File.WriteAllText(notZip, "not a package");

                // The not-approved package goes first so the following lines show that LookMode is
                // static state, turned on by one package and turned off again by the next. A null
                // return means the package was accepted.
                Assert.Null(BVService.ParseFile(notApproved));
                Assert.True(BVService.LookMode);
                Assert.Null(BVService.ParseFile(approved));
                Assert.False(BVService.LookMode);
                // A file that is not a zip gets this message back rather than an exception.
                Assert.Equal("选择有误，不是标书文件！", BVService.ParseFile(notZip));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Only the comment and one CAInfo.xml entry differ from an empty zip, so ParseFile's
        /// verdict on these packages rests on the comment.
        /// </summary>
        static void MakePackage(string path, string comment)
        {
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("CAInfo.xml", "<CAInfo />");
                zip.Comment = comment;
                zip.Save(path);
            }
        }
    }
}
