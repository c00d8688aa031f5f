using System;
using System.Drawing;
using System.Linq;
using DALMELIO.Extension.Ixsatia.Plugin;
using DALMELIO.Extension.Ixsatia.Plugin.Util;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using Xunit;
using ZXing;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>028: the shared-CA crypto (CMS SM2/SM4 envelope, HMAC-SM3 request signature) and the QR codes.</summary>
    public class CryptoTests
    {
        [Fact]
        public void EncryptionGM_envelope_opens_with_the_certificate_key()
        {
            var random = new SecureRandom();
            var gen = new ECKeyPairGenerator();
            // The key pair is on the SM2 curve, and the certificate carries a
            // SubjectKeyIdentifier.
            gen.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, random));
            var pair = gen.GenerateKeyPair();
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(BigInteger.One);
            certGen.SetIssuerDN(new X509Name("CN=SM2 Test"));
            certGen.SetSubjectDN(new X509Name("CN=SM2 Test"));
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certGen.SetPublicKey(pair.Public);
            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(pair.Public));
            var cert = certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SM3WITHSM2", pair.Private, random));

            var envelope = EncryptionGM.CmsEncrypt("投标密钥 0123", Convert.ToBase64String(cert.GetEncoded()));

            var content = ContentInfo.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(envelope)));
            // The content type must be the SM2 enveloped-data identifier, not the plain CMS one.
            Assert.Equal("1.2.156.10197.6.1.4.2.3", content.ContentType.Id);
            var enveloped = EnvelopedData.GetInstance(content.Content);
            var recipient = KeyTransRecipientInfo.GetInstance(enveloped.RecipientInfos[0].ToAsn1Object());
            // The encrypted key is a DER sequence of x, y, C3 and C2. SM2Engine expects raw
            // C1‖C3‖C2, with C1 as the uncompressed point, so it is rebuilt in that order and the
            // engine mode must match it.
            var seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(recipient.EncryptedKey.GetOctets()));
            var x = DerInteger.GetInstance(seq[0]).Value;
            var y = DerInteger.GetInstance(seq[1]).Value;
            var c3 = Asn1OctetString.GetInstance(seq[2]).GetOctets();
            var c2 = Asn1OctetString.GetInstance(seq[3]).GetOctets();
            var curve = ((ECPrivateKeyParameters)pair.Private).Parameters.Curve;
            var c1 = curve.CreatePoint(x, y).GetEncoded(false);
            var engine = new SM2Engine(SM2Engine.Mode.C1C3C2);
            engine.Init(false, pair.Private);
            var cipherKey = c1.Concat(c3).Concat(c2).ToArray();
            var key = engine.ProcessBlock(cipherKey, 0, cipherKey.Length);

            var info = enveloped.EncryptedContentInfo;
            // The IV is the octet string in the content-encryption parameters.
            // PaddedBufferedBlockCipher defaults to PKCS7 padding, so SM4-CBC with that padding
            // must match CmsEncrypt.
            var iv = Asn1OctetString.GetInstance(info.ContentEncryptionAlgorithm.Parameters).GetOctets();
            var sm4 = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()));
            sm4.Init(false, new ParametersWithIV(new KeyParameter(key), iv));
            var plain = sm4.DoFinal(info.EncryptedContent.GetOctets());
            // The plaintext is the UTF-8 bytes of the input string, including its non-ASCII part.
            Assert.Equal("投标密钥 0123", System.Text.Encoding.UTF8.GetString(plain));
        }

        [Fact]
        public void PostParam_signature_is_the_HMAC_SM3_of_the_sorted_header_line_and_salt()
        {
            var p = new PostParam
            {
                serviceIni = new ServiceIni { signatureSecret = "secret", version = "1.0" },
                serviceCode = "s",
                featureCode = "f",
                nonce = "abcdef12",
                timestamp = "1700000000",
            };
            // The nonce and timestamp are fixed, so the signature is deterministic. Changing any
            // field, the header order or the salt changes the expected hex.
            p.authorization = p.getAuthorization("id", "sec");
            p.businessData = p.getBusinessData("tid", "1");
            // Computed independently: openssl dgst -sm3 -hmac secret over
            // Authorization=Basic aWQ6c2Vj,FeatureCode=f,Nonce=abcdef12,ServiceCode=s,Timestamp=1700000000,Version=1.0,businessData={"tid":"1"}170abc
            Assert.Equal("61ba77cb5fd6416fa14f7d39d79bb98f3ad8f83cfb94bd92b98b9f0ed240f88d", p.getSignature().ToLower());
        }

        [Fact]
        public void QRHelper_code_decodes_to_its_text()
        {
            const string text = "https://127.0.0.1/app/scan?qr=0f3c9a";
            using (Bitmap bmp = DALMELIO.Extension.Ixsatia.Plugin.QRHelper.MakeQRCode(text))
            {
                // The width is pinned, so a change to the size or margin in MakeQRCode fails here.
                Assert.Equal(142, bmp.Width);
                // Decoding round-trips the image back to the exact text.
                var result = new BarcodeReader().Decode(bmp);
                Assert.NotNull(result);
                Assert.Equal(text, result.Text);
            }
        }
    }
}
