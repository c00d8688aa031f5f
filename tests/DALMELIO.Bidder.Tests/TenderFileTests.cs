using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// The tender side (ZBModule) from its 范本 to the bidder: a project made from the shipped
    /// ZhengCaiTongYong_ZB.zip as CreateSln/InitSln unpack it, its Data.xml loaded as CreateModel's
    /// GCache.Init loads it, the data entered, the file laid out by ZBIssuanceHelper.BuildGEFile and
    /// packed as 生成招标文件 packs it, then read back with the steps of Module.SyncZBData.
    /// Not run here (ServiceManager, which every one of them reaches, holds a WPF window and does not
    /// load under Mono): GCache.Init itself, signing through the security host, the zip comment's
    /// version fields (ServiceManager.Region), Module.AcceptAndVerifyZBFile/SyncData and the lot
    /// picker (Module holds a WPF window field); the comment here carries the two fields
    /// AcceptAndVerifyZBFile compares.
    /// </summary>
    [Collection("GCache")]
    public class TenderFileTests
    {
        readonly string Dir = Packages.NewDir();
        string WorkDir => Path.Combine(Dir, "root", "工程文件");

        Model NewProject()
        {
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template", "ZhengCaiTongYong_ZB.zip");
            Project header = ZipHelper.ReadCommentBytes(template);
            Assert.Equal("ZhengCaiTongYong", header.专业标识);
            ZipHelper.UnZipFile(template, Path.Combine(Dir, "root"), false);
            var model = XmlHelper.LoadFromXml<Model>(Path.Combine(WorkDir, "Data.xml"));
            typeof(GCache).GetProperty("Current").SetValue(null, model);
            return model;
        }

        string Pack(string kind)
        {
            var package = Path.Combine(Dir, "标书");
            GIssuance.Zip.ZipFolder(Path.Combine(WorkDir, "招标书", "GEFile"), Path.Combine(package, "GEFile.zip"));
            // CAInfo.xml from the 范本's template and schema, with what the security host answers.
            var cainfo = Path.Combine(package, "CAInfo.xml");
            GIssuance.Xml.RunCompile(Path.Combine(WorkDir, "标书生成", "模板", "CAInfo.xml"), cainfo, new SignedBy());
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, Path.Combine(WorkDir, "标书生成", "CAInfo.xsd"));
            using (var reader = XmlReader.Create(cainfo, settings))
                while (reader.Read()) { }
            return Packages.Make(package, Path.Combine(Dir, "招标.zczf"), "ZhengCaiTongYong", kind);
        }

        class SignedBy : GDataInterface
        {
            public string 数字签名 => "R0VCN0RFTU86";
            public string 签名公钥 => "DEMO_PSK";
            public string CA厂商 => "EXAMPLECORP";
            public string 锁硬件序列号 => "DEMO_SN1234567890";
            public string 工具软件厂商 => "示例软件厂商 V7.8";
            public string 工具版本 => "7.8.0.0";
            public string 生成时间 => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        [Fact]
        public void Tender_file_from_the_template_syncs_into_the_bidder_model()
        {
            var model = NewProject();
            model.项目信息.项目编号 = "ZC-2026-007";
            model.项目信息.项目名称 = "办公家具采购";
            var lot = model.标包信息列表.Single();
            lot.标包编码 = "01";
            lot.标包名称 = "第一包";
            lot.参数设置信息.报价方式 = "下浮率报价";
            lot.开标一览表[1].类型 = "下浮率报价";
            Directory.CreateDirectory(Path.GetDirectoryName(ZBBaseInfoPageModel.DocumentOf(WorkDir)));
            File.WriteAllText(ZBBaseInfoPageModel.DocumentOf(WorkDir), "%PDF-1.4");

            ZBIssuanceHelper.BuildGEFile(WorkDir, false);
            var zbfile = Pack(BidSort.政采文件.Name());

            // Module.SyncZBData: the package into 招标书, GEFile.zip into 招标书\GEFile, Data.xml into the Model.
            var received = Path.Combine(Dir, "bidder", "招标书");
            ZipHelper.UnZipFile(zbfile, received);
            Assert.True(File.Exists(Path.Combine(received, "CAInfo.xml")));
            var zb = XmlSchemaHelper.DESerializer<Model>(File.ReadAllText(Path.Combine(received, "GEFile", "Data.xml")));
            Assert.Equal("ZC-2026-007", zb.项目信息.项目编号);
            Assert.Equal("办公家具采购", zb.项目信息.项目名称);
            var synced = zb.标包信息列表.Single();
            Assert.Equal(new[] { "01", "第一包", "否", "有", "下浮率报价", "否" },
                new[] { synced.标包编码, synced.标包名称, synced.参数设置信息.是否接受联合体, synced.参数设置信息.报价评审, synced.参数设置信息.报价方式, synced.参数设置信息.是否专门面向中小企业 });
            Assert.Equal(new[] { "投标单位名称", "下浮率报价", "投标报价（大写）", "交付期（日历天）" }, synced.开标一览表.Select(p => p.类型));
            // 浏览采购文件 lists the PDFs of 招标书\GEFile.
            Assert.True(File.Exists(Path.Combine(received, "GEFile", "采购文件.pdf")));

            // 导出招标文件 (ToolPadHelper.ExportAllFile) copies the listed files from the tender's 招标书\GEFile.
            var item = XDocument.Load(Path.Combine(WorkDir, "招标书", "文件组成结构.xml")).Root.Element("文件信息");
            Assert.Contains("导出招标文件", (string)item.Attribute("操作类型"));
            Assert.True(File.Exists(Path.Combine(WorkDir, "招标书", "GEFile", (string)item.Attribute("文件目录"), (string)item.Attribute("文件名称"))));
        }

        [Fact]
        public void Answer_file_carries_the_round_note_and_number_for_the_bidder_import()
        {
            var model = NewProject();
            model.答疑次数 = 2;
            Directory.CreateDirectory(Path.Combine(WorkDir, "答疑"));
            File.WriteAllText(Path.Combine(WorkDir, "答疑", "答疑说明.pdf"), "%PDF-1.4");

            ZBIssuanceHelper.BuildGEFile(WorkDir, true);
            var dyfile = Pack(BidSort.ZhuangBei.Name());

            // UpdateDYPageModel.UpdateDY: GEFile.zip, its Data.xml (答疑次数) and 答疑文件.pdf, renumbered there.
            var gefile = ZipHelper.UnZipFindOneFile(dyfile, Path.Combine(Dir, "t1"), "GEFile.zip");
            var data = ZipHelper.UnZipFindOneFile(gefile, Path.Combine(Dir, "t2"), "Data.xml");
            Assert.Equal(2, XmlSchemaHelper.DESerializer<Model>(File.ReadAllText(data)).答疑次数);
            ZipHelper.UnZipFile(gefile, Path.Combine(Dir, "t3"));
            Assert.True(File.Exists(Path.Combine(Dir, "t3", "答疑文件.pdf")));
        }
    }
}
