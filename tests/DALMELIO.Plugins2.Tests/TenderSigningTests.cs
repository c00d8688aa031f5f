using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Extension.Ixsatia;
using DALMELIO.Issuance.Command;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>
    /// 生成招标书 on a project made from the sample template (033 Template/福建/房建市政/施工), signed by 032 through
    /// the CAPICOM stand-in with a certificate of the template's CA颁发者 in the user's store, then checked by 027 as a
    /// new bid project checks its tender file; and the answer round's copy of the project.
    /// </summary>
    public class TenderSigningTests
    {
        /// <summary>
        /// A throwaway certificate of the template's CA颁发者 with its key, put in the current user's "my" store (on
        /// Mono, whose store keeps no key, the key goes into the container Mono looks it up by) and trusted as a root,
        /// as the CA's is on a user's machine; Dispose removes them.
        /// </summary>
        sealed class TestCertificate : IDisposable
        {
            readonly X509Certificate2 cert, root;
            readonly RSACryptoServiceProvider monoKey;

            public TestCertificate(string issuer)
            {
                var random = new SecureRandom();
                // The runtime makes the key, so the parameters it later reads back are in its own form. Mono's store
                // drops a key one of whose private numbers starts with a zero byte, so such a key is made again.
                RSAParameters key;
                do
                    using (var rsa = new RSACryptoServiceProvider(2048)) key = rsa.ExportParameters(true);
                while (new[] { key.D, key.DP, key.DQ, key.InverseQ }.Any(n => n[0] == 0));
                var pair = DotNetUtilities.GetRsaKeyPair(key);
                var certGen = new X509V3CertificateGenerator();
                certGen.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
                certGen.SetIssuerDN(new X509Name("CN=" + issuer));
                certGen.SetSubjectDN(new X509Name("CN=" + issuer));
                certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
                certGen.SetPublicKey(pair.Public);
                certGen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature));
                var bcCert = certGen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
                var pkcs12 = new Pkcs12StoreBuilder().SetUseDerEncoding(true).Build();
                pkcs12.SetKeyEntry("t", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(bcCert) });
                byte[] pfx;
                using (var stream = new MemoryStream())
                {
                    pkcs12.Save(stream, "t".ToCharArray(), random);
                    pfx = stream.ToArray();
                }
                cert = new X509Certificate2(pfx, "t", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);
                var store = new X509Store("my", StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(cert);
                store.Close();
                root = new X509Certificate2(cert.RawData);
                SyncDataHandlerTests.RootStore(roots => roots.Add(root));
                if (Type.GetType("Mono.Runtime") != null)
                {
                    string container;
                    using (var sha = SHA256.Create())
                        container = BitConverter.ToString(sha.ComputeHash(bcCert.GetTbsCertificate())).Replace("-", "");
                    monoKey = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = container });
                    monoKey.ImportParameters(key);
                    monoKey.PersistKeyInCsp = true;
                }
            }

            public void Dispose()
            {
                var store = new X509Store("my", StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
                SyncDataHandlerTests.RootStore(roots => roots.Remove(root));
                if (monoKey != null)
                {
                    monoKey.PersistKeyInCsp = false;
                    monoKey.Clear();
                }
            }
        }

        /// <summary>A new 招标 project: the template's folder copied into the project as GEB7Sln.InitSln copies it.</summary>
        static Solution NewProject(string template)
        {
            var sln = new Solution(File.ReadAllText(Path.Combine(template, "Data.xml")), "房建市政", "施工");
            FileHelper.CopyDirectory(template + "\\", sln.Dir);
            DataModel.ReLoad();
            return sln;
        }

        /// <summary>
        /// The template's 招标 steps in order, as BidFileGenerator runs them (the Zip step, which stamps the workbench's
        /// tool version and so needs WPF, is done by the ZipHelper call it makes).
        /// </summary>
        static void RunTenderSteps(string dir)
        {
            var generator = new BidFileGenerator(new DataModel("标书生成/接口信息"), dir, Path.Combine(dir, "招标.GZBS"));
            foreach (XmlElement step in new DataModel("标书生成/招标").Node.SelectNodes("*"))
            {
                if (step.Name == "Zip")
                    Assert.True(ZipHelper.ZipFileFolderToPath(Path.Combine(dir, step.GetAttribute("Source")), Path.Combine(dir, step.GetAttribute("Dest")), ""));
                else
                    Assert.True(generator.CreateAtom(step.Name, step).Execute(), step.OuterXml);
            }
        }

        [Fact]
        public void Tender_from_the_sample_template_is_signed_and_its_signature_checked_by_the_bid_side()
        {
            var template = TenderTemplateTests.SampleTemplate();
            var packages = Path.Combine(Path.GetTempPath(), "packages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(packages);
            var signed = Path.Combine(packages, "招标.GZBS");
            var tampered = Path.Combine(packages, "改动.GZBS");
            try
            {
                using (var tender = NewProject(template))
                using (new TestCertificate(new DataModel("标书生成/接口信息").GetValue("CA颁发者").ToString()))
                {
                    Assert.True(File.Exists(Path.Combine(tender.Dir, "示范文本", "招标", "招标书.docx")));
                    // 签章 converts the template's 招标书.docx beside itself (034 ProgressBarWin, through 031's Word handler).
                    tender.File("示范文本/招标/招标书.pdf", "%PDF-1.4 招标书");
                    new DataModel("基本信息/项目情况/项目编号").SetValue("Value", "FJ-2026-01");
                    new DataModel("基本信息/项目情况/项目名称").SetValue("Value", "示例工程");
                    new DALMELIO.Security.LaunchCmd().Run();

                    RunTenderSteps(tender.Dir);

                    var caInfo = new XmlDocument();
                    caInfo.Load(Path.Combine(tender.Dir, "标书", "CAInfo.xml"));
                    Assert.NotEqual("", caInfo.SelectSingleNode("CAInfo/文件数字信息/数字签名").InnerText.Trim());
                    File.Copy(Path.Combine(tender.Dir, "标书.zip"), signed);
                    var zip = Path.Combine(tender.Dir, "标书", "GEFile.zip");
                    // 007 BidViewer's check (BVService.Check) of an unpacked package's GEFile.zip against its CAInfo.xml.
                    var caInfoFile = Path.Combine(tender.Dir, "标书", "CAInfo.xml");
                    var message = "";
                    Assert.True(DALMELIO.Core.Util.SecurityHelper.VerifySign(zip, caInfoFile, ref message));
                    var bytes = File.ReadAllBytes(zip);
                    bytes[10] ^= 1; // the first entry's time in its local header: the zip still opens
                    File.WriteAllBytes(zip, bytes);
                    Assert.False(DALMELIO.Core.Util.SecurityHelper.VerifySign(zip, caInfoFile, ref message));
                    Assert.Equal("校验签名失败！", message);
                    Assert.True(ZipHelper.ZipFileFolderToPath(Path.Combine(tender.Dir, "标书"), tampered, ""));
                    using (new Solution(File.ReadAllText(Path.Combine(template, "Data.xml")), "房建市政", "施工"))
                    {
                        var handler = new SyncDataProvider().CreateHandler();
                        handler.Init(signed);
                        handler.Verify();
                        handler.Init(tampered);
                        Assert.Equal("招标文件校验签名失败！", Assert.Throws<Exception>(() => handler.Verify()).Message);
                    }
                }
            }
            finally
            {
                Directory.Delete(packages, true);
            }
        }

        /// <summary>
        /// 创建答疑 (020) copies each folder of the project into the answer folder, so the answer round keeps the
        /// template's folders; the answer steps then write CAInfo.xml from 标书生成/模板.
        /// </summary>
        /// <summary>A 公钥加密 step for a CA with no certificate in the store fails and leaves no empty key behind.</summary>
        [Fact]
        public void Encrypting_the_key_for_a_CA_without_a_certificate_fails()
        {
            using (new Solution("<DALMELIO><接口信息><CA颁发者 Value='No Such CA'/><密钥 Value='k'/><加密密钥 Value='unset'/></接口信息></DALMELIO>"))
            {
                var step = new XmlDocument();
                step.LoadXml("<Security Type='公钥加密' Source='密钥' Dest='加密密钥'/>");
                var model = new DataModel("接口信息");
                string msg = "";
                Assert.False(new DALMELIO.Security.Command.SecurityHandler(step.DocumentElement, model, Path.GetTempPath()).Execute(ref msg));
                Assert.Equal("unset", model.GetValue("加密密钥").ToString());
            }
        }

        [Fact]
        public void Answer_round_keeps_the_project_folders_under_the_answer_folder()
        {
            var template = TenderTemplateTests.SampleTemplate();
            using (var tender = NewProject(template))
            {
                Assert.True(File.Exists(Path.Combine(tender.Dir, "标书生成", "模板", "CAInfo.xml")));
                var answer = Path.Combine(tender.Dir, "答疑列表", "1");
                foreach (var folder in Directory.GetDirectories(tender.Dir))
                    if (Path.GetFileName(folder) != "答疑列表")
                        FileHelper.CopyDirectory(folder, answer);
                foreach (var folder in new[] { "标书生成", "清单", "示范文本" })
                    Assert.True(Directory.Exists(Path.Combine(answer, folder)), folder);
                Assert.False(Directory.Exists(Path.Combine(answer, "模板")));

                var step = (XmlElement)new DataModel("标书生成/答疑").Node.SelectSingleNode("DataTemplate[@Dest='标书/CAInfo.xml']");
                Directory.CreateDirectory(Path.Combine(answer, "标书"));
                Assert.True(new DataTemplateAtom(step, new DataModel(), answer).Execute());
                Assert.True(File.Exists(Path.Combine(answer, "标书", "CAInfo.xml")));
            }
        }
    }
}
