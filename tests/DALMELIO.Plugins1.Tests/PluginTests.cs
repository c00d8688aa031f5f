using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using DALMELIO.BQItem2.Command;
using DALMELIO.Core;
using DALMELIO.Core.Command;
using ICSharpCode.Core;
using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Template.Models;
using Xunit;

namespace DALMELIO.Plugins1.Tests
{
    /// <summary>A solution folder with the given Data.xml, made current as the shell does on open.</summary>
    sealed class Solution : IDisposable
    {
        public Solution(string dataXml)
        {
            // Each Solution gets its own GUID-named temp folder, so tests never see each other's
            // Data.xml or generated files.
            Dir = Path.Combine(Path.GetTempPath(), "plugins1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // This config folder sits under the test binaries and is shared by every test. Each
            // Solution rewrites the same Template.json there rather than keeping it in Dir.
            var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "core", "Config");
            Directory.CreateDirectory(config);
            System.IO.File.WriteAllText(Path.Combine(config, "Template.json"), "{\"regions\":[{\"name\":\"示例\",\"title\":{\"招标\":\"T\",\"投标\":\"B\"}}]}");
            System.IO.File.WriteAllText(Path.Combine(Dir, "Data.xml"), dataXml);
            // The solution is made current before ReLoad, so every DataModel built afterwards
            // reads the Data.xml written just above.
            GEB7ServiceManager.SlnService.CurrentSln = new GEB7Sln { WordDir = Dir };
            DataModel.ReLoad();
        }

        public string Dir { get; }

        /// <summary>
        /// Creates any missing parent folders, overwrites an existing file and returns the full
        /// path, so callers can pass nested names such as "清单/Schema/清单.xsd".
        /// </summary>
        public string File(string name, string text)
        {
            var p = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, text);
            return p;
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a file still held open leaves the folder behind
            // instead of failing the test. Other exceptions still propagate.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class PluginTests
    {
        /// <summary>
        /// 总价 starts empty, so the final assert can only pass if SynFields wrote 15 into 项目/总价. The
        /// checks run in order: 总价 must be over 0, then 名称 must agree with 项目/项目名称.
        /// </summary>
        const string Data =
            "<DALMELIO><项目><项目名称 Value='示例工程'/><总价 Value=''/></项目>" +
            "<清单><投标 项目名称='示例工程'>" +
            "<Schema Value='清单.xsd' FilePath='清单/Schema'/>" +
            "<Checks><Item Type='CountIn' Table='工程' Data='{总价}' Restriction='@Value&gt;0'/>" +
            "<Item Type='IsAgreement' 表名='工程' DataPath='项目/项目名称' 数据字段='{名称}'/>" +
            "<Item Type='Extention'/></Checks>" +
            "<数据同步><Item 保存路径='项目/总价' 表名='工程' 数据字段='{总价}'/></数据同步>" +
            "</投标></清单></DALMELIO>";

        /// <summary>
        /// 编码 is required and must be unique among the 清单项 of one 工程. A repeated code fails XSD
        /// validation.
        /// </summary>
        const string Schema =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='工程'><xs:complexType>" +
            "<xs:sequence><xs:element name='清单项' maxOccurs='unbounded'><xs:complexType>" +
            "<xs:attribute name='编码' type='xs:string' use='required'/><xs:attribute name='金额' type='xs:decimal'/>" +
            "</xs:complexType></xs:element></xs:sequence>" +
            "<xs:attribute name='名称' type='xs:string'/><xs:attribute name='总价' type='xs:decimal'/></xs:complexType>" +
            "<xs:unique name='编码唯一'><xs:selector xpath='清单项'/><xs:field xpath='@编码'/></xs:unique></xs:element></xs:schema>";

        const string Report =
            "<Report Name='工程量清单'><Text FontSize='14'>工程量清单</Text>" +
            "<DataTable ColumnCount='2' ColumnWidths='30;30' HeaderRow='1' DataSource='工程'>" +
            "<Row><Cell>编码</Cell><Cell>金额</Cell></Row>" +
            "<Row DataSource='清单项'><Cell Binding='{编码}'/><Cell Binding='{金额}'/></Row></DataTable></Report>";

        /// <summary>
        /// The 总价 of 15 is the 10 plus 5 of the two items. Passing "02" gives a valid bill, while
        /// "01" repeats the first code and breaks the 编码唯一 key.
        /// </summary>
        static string Bq(string second) =>
            "<工程 名称='示例工程' 总价='15'><清单项 编码='01' 金额='10'/><清单项 编码='" + second + "' 金额='5'/></工程>";

        /// <summary>An XML bill passes XSD and the checks, becomes SQLite, syncs 总价 and renders its PDF report.</summary>
        [Fact]
        public void XmlImport_ChecksConvertsSyncsAndRendersReport()
        {
            using (var sln = new Solution(Data))
            {
                sln.File("清单/Schema/清单.xsd", Schema);
                sln.File("清单/投标/工程量清单模板.xml", Report);
                sln.File("清单/招标/工程量清单模板.xml", Report);
                var src = sln.File("in/bq.xml", Bq("02"));
                var dest = Path.Combine(sln.Dir, "清单", "投标", "工程量清单.pdf");

                // XmlImportHandle.Import's steps, in its order: its body also holds the progress pane
                // (a WPF control), which Mono cannot compile, so the steps are called one by one.
                var model = new DataModel("清单/投标");
                var handle = new XmlImportHandle();
                // The XML and SQLite copies share dest's name with other extensions, because Check
                // and ConvertToPDF are given dest or the .sqlite path and work beside it.
                File.Copy(src, Path.ChangeExtension(dest, ".xml"), true);
                var db = Path.ChangeExtension(dest, ".sqlite");
                Assert.True(SQLiteHelper.ConverXml2DB(Path.ChangeExtension(dest, ".xml"), db));
                string msg = "";
                Assert.True(handle.Check(dest, model, ref msg), msg);
                // SynFields is private, so it is reached by reflection. Renaming it fails only at
                // run time, here.
                typeof(XmlImportHandle).GetMethod("SynFields", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handle, new object[] { db, model });
                Assert.True(DALMELIO.BQItem2.Generate.ConvertToPDF.Run(db, dest, model));

                var items = new DBConnHelper(db, null, "SQLITE").CreateListDataSource("工程/清单项");
                // The items come back in document order, 01 then 02.
                Assert.Equal(new[] { "01", "02" }, Enumerable.Range(0, items.Count).Select(i => items[i].GetValue("{编码}").ToString()).ToArray());
                Assert.Equal("15", new DataModel("项目/总价").GetValue("Value"));
                // ISO-8859-1 maps every byte to one character, so the binary PDF reads without
                // decoding errors and its header can be compared as text.
                Assert.StartsWith("%PDF", File.ReadAllText(dest, System.Text.Encoding.GetEncoding("ISO-8859-1")));
            }
        }

        /// <summary>A bill whose 名称 is not the project's is refused, though a later agreement check passes.</summary>
        [Fact]
        public void XmlImport_RefusesABillThatFailsAnEarlierAgreementCheck()
        {
            // Setting 总价 to 15 makes the added later IsAgreement on 总价 pass. Only the earlier 名称
            // check fails, so a later pass must not override an earlier failure.
            var data = Data.Replace("<总价 Value=''/>", "<总价 Value='15'/>")
                .Replace("<Item Type='Extention'/>", "<Item Type='IsAgreement' 表名='工程' DataPath='项目/总价' 数据字段='{总价}'/>");
            using (var sln = new Solution(data))
            {
                sln.File("清单/Schema/清单.xsd", Schema);
                var xml = sln.File("清单/投标/工程量清单.xml", Bq("02").Replace("名称='示例工程'", "名称='别的工程'"));
                Assert.True(SQLiteHelper.ConverXml2DB(xml, Path.ChangeExtension(xml, ".sqlite")));
                string msg = "";
                // Check is given the .pdf path and finds the .sqlite beside it by extension.
                Assert.False(new XmlImportHandle().Check(Path.ChangeExtension(xml, ".pdf"), new DataModel("清单/投标"), ref msg));
            }
        }

        /// <summary>
        /// The add-in's launch command (run by the shell from DALMELIO.BQItem2.addin) registers the
        /// import handlers; the XML handler it registers refuses a bill with a repeated 编码 (XSD unique
        /// key); the close command removes them again.
        /// </summary>
        [Fact]
        public void AddInLaunch_RegistersXmlImport_WhichRefusesDuplicateKey()
        {
            using (var sln = new Solution(Data))
            {
                var addin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALMELIO.BQItem2.addin");
                // The add-in stays loaded only inside the try; the finally unloads it so later
                // tests do not inherit its providers.
                AddInTree.Load(new[] { addin });
                try
                {
                    foreach (var cmd in AddInTree.BuildItems<CommonCommand>(GEB7ServiceManager.LaunchPath, null, false)) cmd.Run();
                    Assert.IsType<XmlImportHandleProvider>(ImportHelper.GetProvider("XML"));
                    Assert.IsType<ZipImportHandleProvider>(ImportHelper.GetProvider("ZIP"));

                    sln.File("清单/Schema/清单.xsd", Schema);
                    var xml = sln.File("清单/投标/工程量清单.xml", Bq("01"));
                    string msg = "";
                    Assert.False(ImportHelper.Check(xml, new DataModel("清单/投标"), ref msg));
                    // The refusal message is compared exactly, so any change to its text fails
                    // here.
                    Assert.Equal("XSD校验错误，请联系当地计价公司查看。", msg);

                    foreach (var cmd in AddInTree.BuildItems<CommonCommand>(GEB7ServiceManager.ClosePath, null, false)) cmd.Run();
                    // After the close commands run, the XML provider is gone.
                    Assert.Null(ImportHelper.GetProvider("XML"));
                }
                finally
                {
                    AddInTree.Unload(new[] { addin });
                }
            }
        }

        /// <summary>036 chapter tree: the steps CommonViewer runs to move a chapter up and to delete one.</summary>
        [Fact]
        public void ChapterTree_MoveUpAndDelete()
        {
            using (var sln = new Solution(
                "<DALMELIO><示范文本><投标><响应文件><Nodes>" +
                "<Node Name='第一章' IsSelfNode='true'/><Node Name='第二章' IsSelfNode='true'><Node Name='附件'/></Node><Node Name='第三章' IsSelfNode='true'/>" +
                "</Nodes></响应文件></投标></示范文本></DALMELIO>"))
            {
                var model = new MenuCommonModel(Path.Combine(sln.Dir, "示范文本/响应文件"), "示范文本/投标/响应文件/Nodes");
                Func<string> names = () => string.Join(",", model.Nodes.Select(n => n.Name));
                Assert.Equal("第一章,第二章,第三章", names());

                // 上移 第三章 (MoveNodeByFlag(0)): the previous node is a self node, so remove and insert before it.
                var node = model.Nodes[2];
                // The previous node is taken before the delete, because removing the node changes
                // its neighbours.
                var pre = node.PreviewNode;
                Assert.Equal("true", pre.GetValue("IsSelfNode").ToString());
                node.ParentNode.DeleteSonNode(node.Node);
                node.ParentNode.AddBeforeNode(node.Node, pre);
                Assert.Equal("第一章,第三章,第二章", names());
                // The moved node is now first and has no previous node.
                Assert.Null(model.Nodes[0].PreviewNode);
                // 附件 stays a child of 第二章 through the move.
                Assert.Equal("附件", model.Nodes[2].Items.Single().Name);

                // 删除 第一章 (DeleteNode).
                var first = model.Nodes[0];
                first.ParentNode.DeleteSonNode(first.Node);
                Assert.Equal("第三章,第二章", names());

                // The data file holds the same order after the edits.
                model.InitNodes();
                Assert.Equal("第三章,第二章", names());
                var xml = model.GDoc().SelectNodes("//响应文件/Nodes/Node").Cast<XmlElement>().Select(e => e.GetAttribute("Name"));
                Assert.Equal(new[] { "第三章", "第二章" }, xml.ToArray());
            }
        }
    }
}
