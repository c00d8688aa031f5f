using System;
using System.IO;
using System.Text;
using DALMELIO.Core.Service;
using DALMELIO.ViewModels;
using Ionic.Zip;
using Xunit;

namespace DALMELIO.Shell.Tests
{
    public class ShellStartTests
    {
        [Fact]
        public void FullCommandLineFillsTheOptions()
        {
            var options = new Options();
            var args = new[] { "-t", "投标", "-G", "是", "-d", "政府采购投标书编制工具", "-l", "3", "-r", "a.GPT7" };

            StartOptions.Parse(args, options);

            Assert.Equal("投标", options.SlnType);
            Assert.Equal("是", options.IsGovernmentProcurement);
            Assert.Equal("政府采购投标书编制工具", options.SlnDsc);
            Assert.Equal("3", options.LogLevel);
            Assert.Equal("a.GPT7", options.InputFile);
            // Same, not Equal: InputArgs is the very array passed in.
            Assert.Same(args, options.InputArgs);
        }

        [Fact]
        public void AppArgumentIsLeftToTheWindowAndDecodesToItsTask()
        {
            // The doubled backslashes in the C# literal are JSON escapes, so SlnPath decodes to
            // D:\p\a.GZB7.
            const string json = "{\"act\":{\"Task\":\"新建招标\",\"SlnPath\":\"D:\\\\p\\\\a.GZB7\",\"Template\":{\"Region\":\"福建\",\"Industry\":\"建设工程\",\"Profession\":\"施工\",\"Industry2\":null},\"AppVers\":\"7.7.1029.205\"},\"starter\":{\"ProcessId\":4242}}";
            // The -app value is base64 of UTF-8 JSON holding "act" and "starter".
            var arg = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            var options = new Options();

            StartOptions.Parse(new[] { "-app", arg }, options);
            var app = CArgs.FromArg(options.InputArgs[1]);

            // -app fills none of the named options. The encoded value stays at InputArgs[1] for
            // the window to decode.
            Assert.Null(options.SlnType);
            Assert.Equal("-app", options.InputArgs[0]);
            Assert.Equal("新建招标", app.act.Task);
            Assert.Equal(@"D:\p\a.GZB7", app.act.SlnPath);
            // TemplateName joins Region, Industry and Profession with '/'. A null Industry2 adds
            // nothing.
            Assert.Equal("福建/建设工程/施工", app.act.Template.TemplateName);
            Assert.Equal("7.7.1029.205", app.act.AppVers);
            Assert.Equal(4242, app.starter.ProcessId);
        }

        [Fact]
        public void TenderFileCheckNamesTheMissingFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "shelltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var good = Path.Combine(dir, "good.GZB7");
                MakeTenderFile(good, true);
                var bad = Path.Combine(dir, "bad.GZB7");
                MakeTenderFile(bad, false);

                string msg = "";
                // bim starts true, so the Assert.False below proves CheckZBFile writes it.
                bool bim = true;
                Assert.True(SolutionModel.CheckZBFile(good, ref msg, ref bim));
                Assert.False(bim);

                msg = "";
                Assert.False(SolutionModel.CheckZBFile(bad, ref msg, ref bim));
                // On failure msg names the missing entry.
                Assert.Contains("招标文件.pdf", msg);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>A double-clicked project runs in the tool version that created it.</summary>
        [Fact]
        public void ProjectVersionIsTheCreatingVersion()
        {
            var dir = Path.Combine(Path.GetTempPath(), "shelltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var created = Path.Combine(dir, "a.GZB7");
                MakeProject(created, "<创建版本 Value=\"7.6.0.1\" /><版本 Value=\"7.7.0.0\" />");
                var saved = Path.Combine(dir, "b.GZB7");
                MakeProject(saved, "<版本 Value=\"7.7.0.0\" />");

                // 创建版本 wins over 版本 when both are present. Without it, 版本 is used. A missing file
                // gives an empty string, not an exception.
                Assert.Equal("7.6.0.1", LaunchHelper.AppVers(created));
                Assert.Equal("7.7.0.0", LaunchHelper.AppVers(saved));
                Assert.Equal(string.Empty, LaunchHelper.AppVers(Path.Combine(dir, "missing.GZB7")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        static void MakeProject(string path, string settings)
        {
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("Data.xml", "<DALMELIO><设置>" + settings + "</设置></DALMELIO>");
                zip.AddEntry("招标书/GEFile/Data.xml", "<DALMELIO />");
                zip.Save(path);
            }
        }

        internal static void MakeTenderFile(string path, bool withTenderPdf, string settings = "")
        {
            // settings goes first inside DALMELIO, so callers can add a 设置 block.
            var data = "<DALMELIO>" + settings + "<投标基本信息><开标一览表信息 /></投标基本信息>" +
                                "<签章><签章文件目录><招标><工程量清单 Value=\"False\" /></招标></签章文件目录></签章></DALMELIO>";
            // The inner zip is built in memory and stored as the GEFile.zip entry. ToArray takes
            // the whole buffer whatever the stream position.
            var inner = new MemoryStream();
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("清单.xml", "<清单 />");
                zip.Save(inner);
            }
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("CAInfo.xml", "<CAInfo />");
                zip.AddEntry("GEFile.zip", inner.ToArray());
                zip.AddEntry("GEFile/Data.xml", data);
                zip.AddEntry("GEFile/招标项目.xml", "<招标项目 />");
                // Good and bad tender files differ only in this entry.
                if (withTenderPdf)
                    zip.AddEntry("GEFile/招标文件.pdf", "%PDF-1.4");
                zip.Save(path);
            }
        }
    }
}
