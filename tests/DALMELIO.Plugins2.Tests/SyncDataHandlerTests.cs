using System;
using System.IO;
using System.Linq;
using System.Text;
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Extension.Ixsatia;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;
using Xunit;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>
    /// 027 SyncDataHandler on a tender package: unpack, check its files and the CA signature of GEFile.zip, with
    /// 032's security provider as 027's LaunchCmd sets it.
    /// </summary>
    public class SyncDataHandlerTests : IDisposable
    {
        /// <summary>
        /// The certificate is held so Dispose can remove it from the store. xUnit makes a new
        /// instance per test, so each test cleans up its own root.
        /// </summary>
        System.Security.Cryptography.X509Certificates.X509Certificate2 trustedRoot;

        /// <summary>
        /// A tender package signed as the tender side signs it: CMS over the MD5 (hex, UTF-16) of GEFile.zip. The
        /// signer's certificate is trusted, as a CA's root is on a bidder's machine, unless trusted is false.
        /// </summary>
        string MakePackage(string dir, bool tamper, bool withCaInfo = true, bool trusted = true)
        {
            var src = Path.Combine(dir, "pkg");
            var gefile = Path.Combine(src, "GEFile");
            Directory.CreateDirectory(gefile);
            File.WriteAllText(Path.Combine(gefile, "DALMELIO.xml"), "<DALMELIO 编码='P-1' 名称='示例工程' GUID='G-1'><标段 编码='B-1' 名称='一标段'><评标办法 名称='综合评估法'><初步评审/></评标办法></标段></DALMELIO>");
            File.WriteAllText(Path.Combine(gefile, "招标项目.xml"), "<招标项目/>");
            File.WriteAllText(Path.Combine(gefile, "招标文件.pdf"), "%PDF-1.4");
            var geZip = Path.Combine(src, "GEFile.zip");
            // GEFile.zip must be built before signing, because the signature is over its MD5.
            Assert.True(ZipHelper.ZipFileFolderToPath(gefile, geZip, ""));

            var random = new SecureRandom();
            var gen = new RsaKeyPairGenerator();
            // Issuer and subject are the same, so the certificate is its own root and verifies
            // only if it is in the Root store.
            gen.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(BigInteger.Two);
            certGen.SetIssuerDN(new X509Name("CN=Tender CA"));
            certGen.SetSubjectDN(new X509Name("CN=Tender CA"));
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certGen.SetPublicKey(pair.Public);
            var cert = certGen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
            var cms = new CmsSignedDataGenerator();
            cms.AddSigner(pair.Private, cert, CmsSignedGenerator.DigestSha256);
            cms.AddCertificates(CollectionUtilities.CreateStore(new[] { cert }));
            // The signed bytes are the UTF-16 encoding of the MD5 string, so the verifier must
            // hash and encode the same way.
            var content = Encoding.Unicode.GetBytes(FileHelper.GetMD5HashFromFile(geZip));
            // Passing true puts the content inside the CMS, so the signature travels with what it
            // signs.
            var signature = Convert.ToBase64String(cms.Generate(new CmsProcessableByteArray(content), true).GetEncoded());
            if (trusted)
            {
                trustedRoot = new System.Security.Cryptography.X509Certificates.X509Certificate2(cert.GetEncoded());
                // Without trust nothing is added, trustedRoot stays null and Dispose removes
                // nothing.
                RootStore(store => store.Add(trustedRoot));
            }
            if (withCaInfo)
            {
                // Omitting CAInfo.xml leaves the package without its signature file.
                File.WriteAllText(Path.Combine(src, "CAInfo.xml"), "<CAInfo><文件数字信息><数字签名>" + signature + "</数字签名></文件数字信息></CAInfo>");
            }
            File.WriteAllText(Path.Combine(src, "GEB7Version.xml"), "<GEB7Version><版本>7.7.1</版本></GEB7Version>");
            if (tamper)
            {
                File.AppendAllText(geZip, "x");
            }
            var package = Path.Combine(dir, "招标文件.GZB7");
            // The package zips the whole pkg folder, including GEFile.zip, CAInfo.xml and
            // GEB7Version.xml.
            Assert.True(ZipHelper.ZipFileFolderToPath(src, package, ""));
            return package;
        }

        internal static void RootStore(Action<System.Security.Cryptography.X509Certificates.X509Store> change)
        {
            var store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.Root, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
            change(store);
            store.Close();
        }

        public void Dispose()
        {
            if (trustedRoot != null) RootStore(store => store.Remove(trustedRoot));
        }

        const string Project =
            "<DALMELIO><投标基本信息><项目情况><招标项目编号 Value=''/><标段编号 Value=''/></项目情况><投标人基本信息 CA类型=''/></投标基本信息>" +
            "<是否添加水印><GUID Value=''/></是否添加水印><评标办法/></DALMELIO>";

        /// <summary>As a new bid project does: the bidder-side provider unpacks, checks and syncs the tender file.</summary>
        [Fact]
        public void Signed_package_is_verified_and_synced_into_the_bid_project()
        {
            using (var sln = new Solution(Project, "房建市政", "施工"))
            {
                // The provider and sync protocol are set before Init, so the handler works with
                // 032's security provider.
                SecurityHelper.SetProvider(new DALMELIO.Security.Command.SecurityProvider());
                GEB7SyncDataService.SetSyncProtocolProvider(new SyncDataProvider());
                // Init returns the version from the package's GEB7Version.xml.
                Assert.Equal("7.7.1", GEB7SyncDataService.Init(MakePackage(sln.Dir, false)));
                bool multiple = true;
                Assert.Equal("B-1", GEB7SyncDataService.PreGetBidSections(ref multiple).Single().BidCode);
                // The package has one 标段, so multiple comes back false.
                Assert.False(multiple);

                // The type the bidder picks in SelectCA.SelectCAType() (a WinForms dialog, which needs a display).
                DALMELIO.Extension.Ixsatia.Command.CATypeClass.选择的CA方式 = "手机移动证书";
                GEB7SyncDataService.SyncData();

                var data = new System.Xml.XmlDocument();
                // Reading Data.xml from disk shows SyncData saved the project, not only changed it
                // in memory.
                data.Load(Path.Combine(sln.Dir, "Data.xml"));
                Assert.Equal("P-1", data.SelectSingleNode("DALMELIO/投标基本信息/项目情况/招标项目编号/@Value").Value);
                Assert.Equal("B-1", data.SelectSingleNode("DALMELIO/投标基本信息/项目情况/标段编号/@Value").Value);
                Assert.Equal("G-1", data.SelectSingleNode("DALMELIO/是否添加水印/GUID/@Value").Value);
                Assert.Equal("手机移动证书", data.SelectSingleNode("DALMELIO/投标基本信息/投标人基本信息/@CA类型").Value);
                Assert.NotNull(data.SelectSingleNode("DALMELIO/评标办法/初步评审"));
                Assert.True(File.Exists(Path.Combine(sln.Dir, "招标书", "GEFile", "招标文件.pdf")));
            }
        }

        [Fact]
        public void Tampered_package_fails_the_signature_check()
        {
            using (var sln = new Solution(Project, "房建市政", "施工"))
            {
                SecurityHelper.SetProvider(new DALMELIO.Security.Command.SecurityProvider());
                GEB7SyncDataService.SetSyncProtocolProvider(new SyncDataProvider());
                GEB7SyncDataService.Init(MakePackage(sln.Dir, true));
                var ex = Assert.Throws<Exception>(() => GEB7SyncDataService.SyncData());
                Assert.Equal("招标文件校验签名失败！", ex.Message);
                // The signature is checked before anything is unpacked, so no 招标书 folder appears.
                Assert.False(Directory.Exists(Path.Combine(sln.Dir, "招标书")));
            }
        }

        [Fact]
        public void Package_signed_with_an_untrusted_certificate_fails_the_signature_check()
        {
            using (var sln = new Solution(Project, "房建市政", "施工"))
            {
                SecurityHelper.SetProvider(new DALMELIO.Security.Command.SecurityProvider());
                var handler = new SyncDataProvider().CreateHandler();
                handler.Init(MakePackage(sln.Dir, false, trusted: false));
                // An otherwise valid signature from an untrusted certificate gets the same message
                // as a tampered file.
                Assert.Equal("招标文件校验签名失败！", Assert.Throws<Exception>(() => handler.Verify()).Message);
            }
        }

        [Fact]
        public void Incomplete_packages_and_other_trades_are_refused()
        {
            using (var sln = new Solution(Project, "房建市政", "施工"))
            {
                SecurityHelper.SetProvider(new DALMELIO.Security.Command.SecurityProvider());
                var handler = new SyncDataProvider().CreateHandler();
                handler.Init(MakePackage(sln.Dir, false, withCaInfo: false));
                Assert.Equal("缺失文件[CAInfo.xml]", Assert.Throws<Exception>(() => handler.Verify()).Message);

                // The same handler is reused: Verify checks the profession, while
                // PreGetBidSections refuses the industry.
                GEB7ServiceManager.SlnService.CurrentSln.Profession = "勘察";
                Assert.Equal("尚不支持解析【房建市政-勘察】招标文件，请尝试升级软件", Assert.Throws<Exception>(() => handler.Verify()).Message);
                GEB7ServiceManager.SlnService.CurrentSln.Industry = "水利";
                bool multiple = false;
                Assert.Equal("尚不支持【水利】招标文件，请尝试升级软件", Assert.Throws<Exception>(() => handler.PreGetBidSections(ref multiple)).Message);
            }
        }
    }
}
