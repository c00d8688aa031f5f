using System;
using System.IO;
using System.Text;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // The project file is a zip whose comment is the Project header with its FileMark; bid files carry a
    // ZipComment with its BuildMark.
    public class PackageHeaderTests
    {
        [Fact]
        public void ProjectHeaderSurvivesZipAndRewrite()
        {
            using (var dir = new TempDir())
            {
                dir.File("工程文件/Data.xml", "<Data/>");
                var sln = Path.Combine(dir.Path, "a.GTB7");
                // The Project header is written as the zip comment.
                ZipHelper.ZipFolder(Path.Combine(dir.Path, "工程文件"), sln, new Project { GUID = "g1", 专业标识 = "标识甲", 文件标识 = "投标" });

                // The comment converts implicitly to Project, and that conversion checks the
                // header.
                Project read = ZipHelper.ReadCommentBytes(sln);
                Assert.Equal("g1", read.GUID);
                Assert.Equal("标识甲", read.专业标识);

                read.GUID = "g2";
                // WriteComment replaces only the header; the Data.xml below still unpacks intact.
                ZipHelper.WriteComment(sln, read);
                Assert.Equal("g2", ((Project)ZipHelper.ReadCommentBytes(sln)).GUID);

                var work = Path.Combine(dir.Path, "work");
                // The folder's contents land directly in work, without 工程文件 above them.
                ZipHelper.UnZipFile(sln, work, false);
                Assert.Equal("<Data/>", File.ReadAllText(Path.Combine(work, "Data.xml")));
            }
        }

        [Fact]
        public void EditedProjectHeaderIsRefused()
        {
            // Project converts implicitly to a string and back. Editing a field after that, or
            // renaming FileMark, makes the conversion back throw 解包失败.
            string header = new Project { GUID = "g1", 专业标识 = "A" };
            var edited = header.Replace("\"专业标识\":\"A\"", "\"专业标识\":\"B\"");
            var ex = Assert.Throws<Exception>(() => { Project p = edited; });
            Assert.Contains("解包失败", ex.Message);
            Assert.Throws<Exception>(() => { Project p = header.Replace("FileMark", "Mark"); });
            // The header also converts back from its code page 936 bytes.
            Assert.Equal("A", ((Project)Encoding.GetEncoding(936).GetBytes(header)).专业标识);
        }

        [Fact]
        public void BidFileCommentChecksItsBuildMark()
        {
            // ZipComment follows the same rule with BuildMark: changing 文件标识 after building is
            // refused.
            string comment = new ZipComment { 专业标识 = "A", 文件标识 = "投标文件" };
            ZipComment ok = comment;
            Assert.Equal("投标文件", ok.文件标识);
            var ex = Assert.Throws<Exception>(() => { ZipComment bad = comment.Replace("投标文件", "招标文件"); });
            Assert.Contains("解包失败", ex.Message);
        }
    }
}
