using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DALMELIO.Core.ViewModels;
using DALMELIO.Issuance.Command;
using Xunit;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>030: the bid-file pipeline (BidFileGenerator running its atoms) and the evaluation-method check.</summary>
    public class IssuanceTests
    {
        static string Md5Hex(byte[] data, string format)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString(format)));
        }

        /// <summary>
        /// The steps run in order by reflection from their element names (a Razor data template over the project
        /// data, a copy); optional, disabled and unknown steps are passed over; the bid file is saved under its MD5. (The Zip step stamps the package with the workbench's
        /// tool version, and the workbench service holds WPF types, so it cannot run here under Mono.)
        /// </summary>
        [Fact]
        public void BidFileGenerator_runs_the_steps_and_saves_the_bid_under_its_md5()
        {
            const string data =
                "<DALMELIO><投标人 名称='示例投标单位'/><标书生成><投标>" +
                "<DataTemplate Source='模板/投标函.xml' Dest='材料/投标函.xml'/>" +
                "<FileCopy Source='材料/投标文件.zip' Dest='标书.zip'/>" +
                "<FileCopy Source='材料/缺少.pdf' Dest='缺少.pdf' MustHave='False'/>" +
                "<FileDelete Dest='标书.zip' Enabled='False'/>" +
                "<未知步骤/>" +
                "</投标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                sln.File("材料/投标文件.zip", "PK-content");
                sln.File("模板/投标函.xml", "<投标函><投标人>@Model.GetValue(\"投标人\", \"名称\")</投标人></投标函>");
                var save = Path.Combine(sln.Dir, "发布", "示例.GTB7");
                var generator = new BidFileGenerator(new DataModel(), sln.Dir, save);

                Assert.True(generator.CreateBidFile(BidType.BidTB));

                var md5 = Md5Hex(Encoding.UTF8.GetBytes("PK-content"), "x2");
                Assert.False(File.Exists(save));
                Assert.Equal("PK-content", File.ReadAllText(Path.Combine(sln.Dir, "发布", "示例." + md5 + ".GTB7")));
                Assert.False(File.Exists(Path.Combine(sln.Dir, "缺少.pdf")));
                Assert.Equal("<投标函><投标人>示例投标单位</投标人></投标函>", File.ReadAllText(Path.Combine(sln.Dir, "材料", "投标函.xml")));
            }
        }

        /// <summary>A required copy whose source is missing stops the pipeline before anything is saved.</summary>
        [Fact]
        public void BidFileGenerator_stops_at_a_failing_step()
        {
            const string data =
                "<DALMELIO><标书生成><招标>" +
                "<DirFilesCopy Source='缺少目录' Dest='out' SourceFile='*.xml'/>" +
                "<FileCopy Source='材料/招标文件.zip' Dest='标书.zip'/>" +
                "</招标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                sln.File("材料/招标文件.zip", "PK");
                var save = Path.Combine(sln.Dir, "发布", "示例.GZB7");
                bool ok;
                try { ok = new BidFileGenerator(new DataModel(), sln.Dir, save).CreateBidFile(BidType.BidZB); }
                catch (Exception) { ok = false; } // the failure message needs the WPF message pad
                Assert.False(ok);
                Assert.False(File.Exists(save));
                Assert.False(File.Exists(Path.Combine(sln.Dir, "标书.zip")));
            }
        }

        /// <summary>
        /// The crypto step with 032's CAPICOM provider, registered by that add-in's start: 加密密钥 writes a fresh
        /// 128-byte random key (hex) into the project data.
        /// </summary>
        [Fact]
        public void CryptoAtom_makes_a_random_envelope_key_with_the_CAPICOM_provider()
        {
            const string data = "<DALMELIO CA颁发者='Test CA' 密钥=''><标书生成><投标><Crypto Type='加密密钥' Dest='密钥'/></投标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                new DALMELIO.Security.LaunchCmd().Run();
                var model = new DataModel();
                var atom = new CryptoAtom(new DataModel("标书生成/投标/Crypto").Node, model, sln.Dir);
                Assert.True(atom.Execute());
                var first = model.GetValue("密钥").ToString();
                Assert.Matches("^[0-9A-F]{256}$", first);
                Assert.True(atom.Execute());
                Assert.NotEqual(first, model.GetValue("密钥").ToString());
            }
        }

        static bool Check(string items1, string items2)
        {
            string data =
                "<DALMELIO>" +
                "<评标办法 Name='一信封评标办法设置'><设置><评标分值组成><评标分值构成>" + items1 + "</评标分值构成></评标分值组成></设置></评标办法>" +
                "<评标办法 Name='二信封评标办法设置'><设置><评标分值组成><评标分值构成>" + items2 + "</评标分值构成></评标分值组成></设置></评标办法>" +
                "<标书生成><招标><CodeCheck/></招标></标书生成></DALMELIO>";
            using (var sln = new Solution(data))
            {
                var conf = new DataModel("标书生成/招标/CodeCheck").Node;
                var atom = new CodeCheckAtom(conf, new DataModel(), sln.Dir);
                try
                {
                    return atom.Execute();
                }
                catch (Exception)
                {
                    // A refusal is shown through the workbench's message pad, which needs the WPF
                    // application; without it the message call throws, so the step did not pass.
                    return false;
                }
            }
        }

        static string Item(string step, int score, bool passFail = false) =>
            $"<Item 评审步骤='{step}' 分值='{score}' 是否合格制='{passFail}'/>";

        [Fact]
        public void CodeCheckAtom_needs_unique_steps_and_scores_summing_to_100()
        {
            Assert.True(Check(Item("初步评审", 0, true) + Item("商务", 40), Item("技术", 60)));
            Assert.False(Check(Item("商务", 40), Item("商务", 60)));
            Assert.False(Check(Item("商务", 40), Item("技术", 50)));
        }
    }
}
