using System;
using System.IO;
using System.Linq;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Extension.Ixsatia;
using DALMELIO.Issuance.Command;
using Xunit;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>
    /// The sample template (033 Template/福建/房建市政/施工) through 030's steps and 027's sync, and the 030 steps that
    /// copy folders and write interface files from a schema.
    /// </summary>
    public class TenderTemplateTests
    {
        internal static string SampleTemplate()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "033_DALMELIO")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "033_DALMELIO", "Template", "福建", "房建市政", "施工");
        }

        /// <summary>
        /// A tender file made by the template's 招标 DataTemplate step (DALMELIO.xml) hands its evaluation method and
        /// consortium flag to a bid project made from the same template.
        /// </summary>
        [Fact]
        public void Tender_file_from_the_sample_template_carries_its_evaluation_method_into_the_bid()
        {
            var template = SampleTemplate();
            var data = File.ReadAllText(Path.Combine(template, "Data.xml"));
            byte[] package;
            using (var tender = new Solution(data, "房建市政", "施工"))
            {
                tender.File("标书生成/模板/DALMELIO.xml", File.ReadAllText(Path.Combine(template, "标书生成", "模板", "DALMELIO.xml")));
                tender.File("标书/GEB7Version.xml", "<GEB7Version><版本>7.7.1</版本></GEB7Version>");
                Directory.CreateDirectory(Path.Combine(tender.Dir, "标书", "GEFile"));
                new DataModel("评标办法/设置/基本信息/是否接受联合体").SetValue("Value", "是");
                var step = new DataModel().GDoc().SelectSingleNode("DALMELIO/标书生成/招标/DataTemplate[@Dest='标书/GEFile/DALMELIO.xml']");
                Assert.True(new DataTemplateAtom(step, new DataModel(), tender.Dir).Execute());
                var zip = Path.Combine(tender.Dir, "标书.zip");
                Assert.True(ZipHelper.ZipFileFolderToPath(Path.Combine(tender.Dir, "标书"), zip, ""));
                package = File.ReadAllBytes(zip);
            }
            using (var bid = new Solution(data, "房建市政", "施工"))
            {
                var file = Path.Combine(bid.Dir, "招标文件.GZB7");
                File.WriteAllBytes(file, package);
                var handler = new SyncDataProvider().CreateHandler();
                handler.Init(file);
                bool multiple = false;
                var section = handler.PreGetBidSections(ref multiple).Single();
                Assert.True(section.IsAllowUnite);
                Assert.Equal("综合评估法", section.EvaluationName);

                DALMELIO.Extension.Ixsatia.Command.CATypeClass.选择的CA方式 = "CA锁";
                handler.SyncData();

                var saved = new XmlDocument();
                saved.Load(Path.Combine(bid.Dir, "Data.xml"));
                Assert.Equal("是", saved.SelectSingleNode("DALMELIO/评标办法/设置/基本信息/是否接受联合体/@Value").Value);
                Assert.NotNull(saved.SelectSingleNode("DALMELIO/评标办法/初步评审/Extension/Controls"));
            }
        }

        /// <summary>CopyDirectory copies the folder itself into Dest unless IncludeRoot is False (then its contents).</summary>
        [Fact]
        public void CopyDirectory_step_keeps_the_root_folder_unless_IncludeRoot_is_False()
        {
            const string data =
                "<DALMELIO><标书生成><投标>" +
                "<CopyDirectory Source='材料' Dest='标书'/>" +
                "<CopyDirectory Source='材料' Dest='内容' IncludeRoot='False'/>" +
                "</投标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                sln.File("材料/附件/a.txt", "a");
                Assert.True(new BidFileGenerator(new DataModel(), sln.Dir, Path.Combine(sln.Dir, "示例.GTB7")).CreateBidFile(BidType.BidTB));
                Assert.True(File.Exists(Path.Combine(sln.Dir, "标书", "材料", "附件", "a.txt")));
                Assert.True(File.Exists(Path.Combine(sln.Dir, "内容", "附件", "a.txt")));
            }
        }

        /// <summary>
        /// DataTemplate2 with no template file writes the interface file from the schema beside it: UTF-8 that loads,
        /// attributes from the project data, the schema's default where the data has none.
        /// </summary>
        [Fact]
        public void DataTemplate2_without_a_template_writes_a_loadable_file_from_the_schema()
        {
            const string data =
                "<DALMELIO><接口 名称='示例'/><标书生成><投标>" +
                "<DataTemplate2 Source='接口/接口.xml' Dest='接口/输出.xml'/>" +
                "</投标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                sln.File("接口/接口.xsd",
                    "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='接口'><xs:complexType>" +
                    "<xs:attribute name='名称'/><xs:attribute name='版本' default='1.0'/></xs:complexType></xs:element></xs:schema>");
                Assert.True(new BidFileGenerator(new DataModel(), sln.Dir, Path.Combine(sln.Dir, "示例.GTB7")).CreateBidFile(BidType.BidTB));
                var doc = new XmlDocument();
                doc.Load(Path.Combine(sln.Dir, "接口", "输出.xml"));
                Assert.Equal("示例", doc.DocumentElement.GetAttribute("名称"));
                Assert.Equal("1.0", doc.DocumentElement.GetAttribute("版本"));
            }
        }
    }
}
