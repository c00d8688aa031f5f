using DALMELIO.Core.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace DALMELIO.Core.Tests
{
    public class DataModelTests
    {
        /// <summary>The solution service reads core\Config\Template.json beside the program.</summary>
        internal static GEB7Sln OpenSolutionFolder(string wordDir, string dataXml)
        {
            var config = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "core", "Config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "Template.json"), "{\"regions\":[{\"name\":\"福建\",\"title\":{\"招标\":\"T\",\"投标\":\"B\"}}]}");
            File.WriteAllText(Path.Combine(wordDir, "Data.xml"), dataXml);
            var sln = new GEB7Sln { WordDir = wordDir };
            GEB7ServiceManager.SlnService.CurrentSln = sln;
            DataModel.ReLoad();
            return sln;
        }

        [Fact]
        public void ReadsComputesAndSavesDataXml()
        {
            using (var dir = new TempDir())
            {
                var sln = OpenSolutionFolder(dir.Path,
                    "<DALMELIO><设置><地区 Value='福建'/><单价 Value='12.5'/><数量 Value='4'/>" +
                    "<合价 Value='' Expr='{../单价}*{../数量}'/><联合体 Value='是'/></设置>" +
                    "<清单><Item GUID='a' Value='1'/><Item GUID='b' Value='2'/></清单></DALMELIO>");

                var model = new DataModel("设置");
                Assert.Equal("福建", model.GetValue("地区"));
                // A child with Expr is computed on read and the result stored.
                Assert.Equal("50", model.GetValue("合价"));
                Assert.True(model.EvalExpression("{联合体}=='是' && {数量}>3"));
                Assert.False(model.EvalExpression("{数量}>=5 || {地区}!='福建'"));
                Assert.True(new DataModel().EvalExpression("{$count(清单/Item)}>1"));

                // A node is bound by XmlNode as well as by path; the second Item has its own path.
                var second = model.GDoc().SelectNodes("//清单/Item")[1];
                var item = new DataModel(second);
                Assert.Equal("/DALMELIO/清单/Item[2]", item.XPath);
                Assert.Equal("b", item.GetValue("GUID"));
                // A path that matches nothing leaves a model without a node, which reads empty.
                var none = new DataModel();
                none.XPath = "清单/Item[3]";
                Assert.Null(none.Node);
                Assert.Equal("", none.GetValue("GUID"));

                model.SetValue("地区", "厦门");
                item.SetValue("Value", "7");
                sln.SaveData();

                var saved = new XmlDocument();
                saved.Load(Path.Combine(dir.Path, "Data.xml"));
                Assert.Equal("厦门", saved.SelectSingleNode("DALMELIO/设置/地区/@Value").Value);
                Assert.Equal("50", saved.SelectSingleNode("DALMELIO/设置/合价/@Value").Value);
                Assert.Equal("7", saved.SelectSingleNode("DALMELIO/清单/Item[2]/@Value").Value);
            }
        }

        /// <summary>A change is told to the views bound to the value, also to one that checks a column of its parent node.</summary>
        [Fact]
        public void BoundViewsAreToldOfChanges()
        {
            using (var dir = new TempDir())
            {
                OpenSolutionFolder(dir.Path, "<DALMELIO><投标><单价 Value='' Required='True' ErrorMsg='请填写单价'/><报价 Value='1'/><明细/></投标></DALMELIO>");
                var bid = new DataModel("投标");
                var detail = new DataModel("投标/明细");
                bid.GetValue("报价", "报价");
                Assert.Equal("请填写单价", detail["单价"]);
                var told = new List<string>();
                bid.PropertyChanged += (s, e) => told.Add("投标." + e.PropertyName);
                detail.PropertyChanged += (s, e) => told.Add("明细." + e.PropertyName);
                bid.SetValue("报价", "2");
                bid.SetValue("单价", "5");
                Assert.Equal(new[] { "投标.报价", "明细.单价" }, told);
            }
        }

        /// <summary>A required column left empty fails with the message its ErrorMsg_Expr gives.</summary>
        [Fact]
        public void FailedCheckGivesTheMessageOfItsExpression()
        {
            using (var dir = new TempDir())
            {
                OpenSolutionFolder(dir.Path,
                    "<DALMELIO><设置><提示 Value='请填写单价'/><单价 Value='' Required='True' ErrorMsg='' ErrorMsg_Expr='{../提示}'/></设置></DALMELIO>");
                Assert.Equal("请填写单价", new DataModel("设置")["单价"]);
            }
        }
    }
}
