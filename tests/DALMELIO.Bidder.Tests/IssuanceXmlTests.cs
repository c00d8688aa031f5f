using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Xunit;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// 生成响应文件's interface step (IssuanceHelper.IssuanceBidFile): the bid data compiled from the
    /// shipped template 标书生成\模板\投标文件.xml and checked against 标书生成\投标文件.xsd.
    /// </summary>
    [Collection("GCache")]
    public class IssuanceXmlTests
    {
        readonly string WorkDir = Packages.NewDir();

        public IssuanceXmlTests()
        {
            // The open project's data, as GCache holds it once a project is loaded (loading it goes
            // through ServiceManager, whose WPF MainWindow field does not load under Mono).
            var model = new Model
            {
                项目信息 = new ProjectInfo { 项目编号 = "ZC-2026-001", 项目名称 = "办公设备采购", 标包编码 = "01", 标包名称 = "第一包", 报价评审 = "有", 报价方式 = "金额报价", 是否专门面向中小企业 = "是", 是否联合体投标人 = "否" },
                开标一览表 = new ObservableCollection<BidOpening>(),
                响应文件 = new ObservableCollection<TemplateNode>(),
                标包信息列表 = new ObservableCollection<BidInfo>(),
            };
            typeof(GCache).GetProperty("Current").SetValue(null, model);
        }

        string Compile()
        {
            var data = (DataInterfaceBase)Activator.CreateInstance(typeof(GConverter).Assembly.GetType("DALMELIO.ZhengCai.TongYong.TB.DataInterfaceModel"));
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template", "标书生成");
            var xml = Path.Combine(WorkDir, "标书", "投标文件", "投标项目.xml");
            GIssuance.Xml.RunCompile(Path.Combine(template, "模板", "投标文件.xml"), xml, data);
            // The check XsdValidateAtom makes (its helper logs through ServiceManager, so it is
            // repeated here with the same reader settings).
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, Path.Combine(template, "投标文件.xsd"));
            using (var reader = XmlReader.Create(xml, settings))
                while (reader.Read()) { }
            return File.ReadAllText(xml);
        }

        static void SetRows(params string[] typeAndContent)
        {
            var rows = new ObservableCollection<BidOpening>();
            for (var i = 0; i < typeAndContent.Length; i += 2)
                rows.Add(new BidOpening { 列名称 = typeAndContent[i], 类型 = typeAndContent[i], 内容 = typeAndContent[i + 1] });
            DataModel<Model>.Current.开标一览表 = rows;
        }

        [Fact]
        public void Complete_bid_data_compiles_and_validates()
        {
            SetRows("投标单位名称", "示例公司", "投标报价（小写）", "1200.50");
            var xml = Compile();
            Assert.Contains("<投标人名称>示例公司</投标人名称>", xml);
            Assert.Contains("<报价>1200.50</报价>", xml);
        }

        [Fact]
        public void Bid_data_without_bidder_fails_the_schema()
        {
            SetRows("投标报价（小写）", "1200.50");
            Assert.Contains("投标人名称", Assert.Throws<XmlSchemaValidationException>(() => Compile()).Message);
        }
    }
}
