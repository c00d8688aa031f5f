// Replacement for the CA cloud services 028 calls, on loopback (http://127.0.0.1:<port>/):
//  - the phone certificate app's server (SecurityService, ini DownData_ServerURL = <prefix>app-api):
//      POST app-api/app/user-scan-join/getQrcodeContent, .../getQrcodeStatus, app-api/app/trade/finishTradeChannel
//  - the shared mutual-recognition CA service (CryptoHelper_GALMEVAN, ini serviceUrl = <prefix>cashare): one multipart
//    POST endpoint, the operation in the ServiceCode/FeatureCode headers, each request signed with HMAC-SM3 over its
//    headers (checked here with the same secret as the ini's signatureSecret).
// A software CA holds one SM2 key pair and certificate: signatures are SM3withSM2 over the message, encrypted key
// envelopes (CMS, SM2/SM4) are opened with its private key. The phone is stood in for by the QR code's jump address:
// GET phone/scan?code=<code> confirms a code, as scanning it does; with autoScan every code counts as scanned.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace DALMELIO.Stubs.CACloudService
{
    public class CACloudServer : IDisposable
    {
        class Code
        {
            public string Id;
            public string Type;
            public JObject Business = new JObject();
            public bool Scanned;
            public string AccessToken;
            public List<JObject> Decrypted = new List<JObject>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, Code> codes = new ConcurrentDictionary<string, Code>();
        readonly AsymmetricCipherKeyPair key;
        readonly X509Certificate cert;
        readonly SecureRandom random = new SecureRandom();
        readonly string signatureSecret;

        /// <summary>The holder of the software certificate (the bidder's company) and its codes.</summary>
        const string OrgName = "示例投标单位";
        const string OrgCode = "91110000000000000X";
        public bool AutoScan { get; set; }

        public CACloudServer(int port, string signatureSecret)
        {
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
            this.signatureSecret = signatureSecret;
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, random));
            key = gen.GenerateKeyPair();
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(new BigInteger(64, random));
            var name = new X509Name("CN=" + OrgName + ",O=Loopback CA");
            certGen.SetIssuerDN(name);
            certGen.SetSubjectDN(name);
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certGen.SetPublicKey(key.Public);
            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(key.Public));
            cert = certGen.Generate(new Asn1SignatureFactory("SM3WITHSM2", key.Private, random));
        }

        public string Prefix { get; private set; }
        string CertBase64 => Convert.ToBase64String(cert.GetEncoded());
        string CertSerial => cert.SerialNumber.ToString(16).ToUpperInvariant();

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            JObject reply;
            try
            {
                var path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                if (path.EndsWith("/phone/scan"))
                {
                    reply = Scan(ctx.Request.QueryString["code"]);
                }
                else if (path.EndsWith("/app/user-scan-join/getQrcodeContent"))
                {
                    reply = AppQrCode(JObject.Parse(body));
                }
                else if (path.EndsWith("/app/user-scan-join/getQrcodeStatus"))
                {
                    reply = AppQrStatus(JObject.Parse(body));
                }
                else if (path.EndsWith("/app/trade/finishTradeChannel"))
                {
                    reply = new JObject { ["code"] = 0, ["msg"] = "ok" };
                }
                else if (path.EndsWith("/cashare"))
                {
                    reply = Shared(ctx.Request, body);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    reply = new JObject { ["code"] = 404, ["msg"] = "not found" };
                }
            }
            catch (Exception ex)
            {
                reply = new JObject { ["code"] = 500, ["success"] = false, ["msg"] = ex.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        Code NewCode(string type)
        {
            var code = new Code { Id = Guid.NewGuid().ToString("N"), Type = type };
            codes[code.Id] = code;
            return code;
        }

        bool IsScanned(Code code) => code.Scanned || AutoScan;

        JObject Scan(string id)
        {
            if (id == null || !codes.TryGetValue(id, out var code)) return new JObject { ["code"] = 404, ["msg"] = "二维码不存在" };
            code.Scanned = true;
            return new JObject { ["code"] = 200, ["success"] = true, ["msg"] = "扫码成功" };
        }

        string JumpUrl(Code code) => Prefix + "phone/scan?code=" + code.Id;

        string QrImage(string text)
        {
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 255, Height = 255, Margin = 1 } };
            using (var bmp = writer.Write(text))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        // ---- phone certificate app (SecurityService) ----

        JObject AppQrCode(JObject request)
        {
            if (string.IsNullOrEmpty((string)request["appId"])) return new JObject { ["code"] = -1, ["msg"] = "没有权限" };
            var code = NewCode((string)request["qrCodeType"]);
            return new JObject { ["code"] = 0, ["data"] = new JObject { ["qrCode"] = JumpUrl(code), ["pollingTime"] = 1000 } };
        }

        JObject AppQrStatus(JObject request)
        {
            var url = (string)request["qrCode"] ?? string.Empty;
            var id = url.Substring(url.LastIndexOf('=') + 1);
            if (!codes.TryGetValue(id, out var code)) return new JObject { ["code"] = 1, ["msg"] = "参数错误" };
            if (!IsScanned(code)) return new JObject { ["code"] = 0, ["data"] = new JObject { ["status"] = "0" } };
            var pub = Convert.ToBase64String(((ECPublicKeyParameters)key.Public).Q.GetEncoded(false));
            return new JObject
            {
                ["code"] = 0,
                ["data"] = new JObject
                {
                    ["status"] = "1", ["uuid"] = code.Id, ["token"] = Guid.NewGuid().ToString("N"), ["userId"] = OrgCode,
                    ["caUserId"] = OrgCode, ["caName"] = OrgName, ["legalCode"] = OrgCode,
                    ["signCert"] = CertBase64, ["encryptCert"] = CertBase64, ["signPubKey"] = pub, ["encryptPubKey"] = pub,
                    ["signSerialNum"] = CertSerial, ["encryptSerialNum"] = CertSerial, ["certAlgorithmType"] = "1",
                },
            };
        }

        // ---- shared mutual-recognition CA (CryptoHelper_GALMEVAN) ----

        static string HmacSm3(string secret, string message)
        {
            var mac = new HMac(new SM3Digest());
            mac.Init(new KeyParameter(Encoding.UTF8.GetBytes(secret ?? string.Empty)));
            var data = Encoding.UTF8.GetBytes(message);
            mac.BlockUpdate(data, 0, data.Length);
            var result = new byte[mac.GetMacSize()];
            mac.DoFinal(result, 0);
            return string.Concat(result.Select(b => b.ToString("x2")));
        }

        static string FormField(string body, string name)
        {
            var m = Regex.Match(body, "name=\"" + Regex.Escape(name) + "\"\r\n\r\n(.*?)\r\n--", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : string.Empty;
        }

        JObject Shared(HttpListenerRequest request, string body)
        {
            string H(string n) => request.Headers[n] ?? string.Empty;
            var business = FormField(body, "businessData");
            var parts = new List<string>
            {
                "Authorization=" + H("Authorization"), "FeatureCode=" + H("FeatureCode"), "Nonce=" + H("Nonce"),
                "ServiceCode=" + H("ServiceCode"), "Timestamp=" + H("Timestamp"), "Version=" + H("Version"),
            };
            if (!string.IsNullOrEmpty(business)) parts.Add("businessData=" + business);
            var salt = H("Timestamp").Length >= 3 && H("Nonce").Length >= 3 ? H("Timestamp").Substring(0, 3) + H("Nonce").Substring(0, 3) : string.Empty;
            if (!string.Equals(HmacSm3(signatureSecret, string.Join(",", parts) + salt), H("Signature"), StringComparison.OrdinalIgnoreCase))
            {
                return new JObject { ["code"] = 401, ["success"] = false, ["msg"] = "签名校验失败" };
            }
            var data = string.IsNullOrEmpty(business) ? new JObject() : JObject.Parse(business);
            Code code = null;
            var tid = (string)data["tid"];
            if (tid != null && !codes.TryGetValue(tid, out code)) return Fail("tid不存在");
            switch (H("FeatureCode"))
            {
                case "generateLoginQRCode":
                case "generateMessageSignatureQRCode":
                case "generateMessageEncryptQRCode":
                case "generateMessageDecryptQRCode":
                    code = NewCode(H("ServiceCode"));
                    code.Business = data;
                    return Ok(new JObject
                    {
                        ["tid"] = code.Id, ["qrCodeImageBase64"] = QrImage(JumpUrl(code)), ["qrCodeShowText"] = "请使用手机扫码",
                        ["qrCodeJumpUrl"] = JumpUrl(code), ["hyperLinkText"] = "扫码帮助",
                    });
                case "queryQRCodeScannedStatus":
                    return Ok(new JObject { ["tid"] = code.Id, ["qrCodeType"] = code.Type, ["scannedStatus"] = IsScanned(code) ? "03" : "01" });
                case "getUserAuthInfo":
                    return IsScanned(code) ? Ok(new JObject
                    {
                        ["tid"] = code.Id, ["loginUserType"] = "02", ["orgName"] = OrgName, ["orgCode"] = OrgCode,
                        ["signatureCert"] = CertBase64, ["signatureCertSn"] = CertSerial, ["publicKeyAlgorithm"] = "00", ["caOrgCode"] = "LOOPBACK",
                    }) : Fail("尚未扫码");
                case "getMessageSignatureValue":
                    if (!IsScanned(code)) return Fail("尚未扫码");
                    var message = (string)code.Business["signatureMessage"] ?? string.Empty;
                    return Ok(new JObject
                    {
                        ["tid"] = code.Id, ["signatureMessage"] = message, ["messageSignatureValue"] = Sign(message),
                        ["signatureCertSn"] = CertSerial, ["signatureCert"] = CertBase64, ["publicKeyAlgorithm"] = "00",
                        ["caOrgCode"] = "LOOPBACK", ["signatureUserType"] = "02",
                    });
                case "getUserEncryptionCert":
                    return IsScanned(code) ? Ok(new JObject
                    {
                        ["tid"] = code.Id, ["orgName"] = OrgName, ["orgCode"] = OrgCode, ["encryptionUserType"] = "02",
                        ["publicKeyAlgorithm"] = "00", ["caOrgCode"] = "LOOPBACK", ["encryptionCertSn"] = CertSerial,
                        ["encryptionCert"] = CertBase64, ["idCardHash"] = Md5(OrgCode), ["signatureCertSn"] = CertSerial,
                        ["signatureCert"] = CertBase64, ["dataSignatureValue"] = Sign(CertSerial),
                    }) : Fail("尚未扫码");
                case "getDecryptUserInfo":
                    if (!IsScanned(code)) return Fail("尚未扫码");
                    code.AccessToken = code.AccessToken ?? Guid.NewGuid().ToString("N");
                    return Ok(new JObject
                    {
                        ["tid"] = code.Id, ["accessToken"] = code.AccessToken, ["decryptionUserType"] = (string)code.Business["decryptionUserType"],
                        ["idCardHash"] = (string)code.Business["idCardHash"], ["orgCode"] = OrgCode,
                    });
                case "uploadEncryptedKeyDataEnvelope":
                    if (code.AccessToken == null || (string)data["accessToken"] != code.AccessToken) return Fail("授权令牌无效");
                    foreach (JObject envelope in (JArray)data["encryptedKeyDataEnvelopeList"] ?? new JArray())
                    {
                        var item = new JObject { ["tid"] = code.Id, ["encryptedKeyDataEnvelopeId"] = envelope["encryptedKeyDataEnvelopeId"] };
                        try
                        {
                            item["decryptedKey"] = OpenEnvelope((string)envelope["encryptionKey"]);
                            item["decryptStatus"] = "0";
                            item["decryptStatusInfo"] = "解密成功";
                        }
                        catch (Exception ex)
                        {
                            item["decryptStatus"] = "-1";
                            item["decryptStatusInfo"] = "解密失败：" + ex.Message;
                        }
                        code.Decrypted.Add(item);
                    }
                    return Ok(new JObject { ["tid"] = code.Id });
                case "getDecryptedData":
                    return new JObject { ["code"] = 200, ["success"] = true, ["data"] = new JArray(code.Decrypted) };
                case "verifySignatureValue":
                    bool valid;
                    try { valid = Verify((string)data["signatureMessage"], (string)data["messageSignatureValue"]); }
                    catch (Exception) { valid = false; }
                    return Ok(new JObject { ["verifySignatureResult"] = valid });
                default:
                    return Fail("未知的功能编码");
            }
        }

        static JObject Ok(JToken data) => new JObject { ["code"] = 200, ["success"] = true, ["msg"] = "成功", ["data"] = data };
        static JObject Fail(string msg) => new JObject { ["code"] = 400, ["success"] = false, ["msg"] = msg };

        static string Md5(string text)
        {
            using (var md5 = MD5.Create()) return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        string Sign(string message)
        {
            var signer = SignerUtilities.GetSigner("SM3WITHSM2");
            signer.Init(true, new ParametersWithRandom(key.Private, random));
            var bytes = Encoding.UTF8.GetBytes(message);
            signer.BlockUpdate(bytes, 0, bytes.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        bool Verify(string message, string signature)
        {
            var signer = SignerUtilities.GetSigner("SM3WITHSM2");
            signer.Init(false, key.Public);
            var bytes = Encoding.UTF8.GetBytes(message ?? string.Empty);
            signer.BlockUpdate(bytes, 0, bytes.Length);
            return signer.VerifySignature(Convert.FromBase64String(signature));
        }

        /// <summary>Opens a CMS SM2/SM4 envelope (as 028's EncryptionGM makes it) with the CA's private key.</summary>
        string OpenEnvelope(string base64)
        {
            var content = ContentInfo.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(base64)));
            var enveloped = EnvelopedData.GetInstance(content.Content);
            var recipient = KeyTransRecipientInfo.GetInstance(enveloped.RecipientInfos[0].ToAsn1Object());
            var seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(recipient.EncryptedKey.GetOctets()));
            var curve = ((ECPrivateKeyParameters)key.Private).Parameters.Curve;
            var c1 = curve.CreatePoint(DerInteger.GetInstance(seq[0]).Value, DerInteger.GetInstance(seq[1]).Value).GetEncoded(false);
            var cipher = c1.Concat(Asn1OctetString.GetInstance(seq[2]).GetOctets()).Concat(Asn1OctetString.GetInstance(seq[3]).GetOctets()).ToArray();
            var sm2 = new SM2Engine(SM2Engine.Mode.C1C3C2);
            sm2.Init(false, key.Private);
            var sm4Key = sm2.ProcessBlock(cipher, 0, cipher.Length);
            var info = enveloped.EncryptedContentInfo;
            var iv = Asn1OctetString.GetInstance(info.ContentEncryptionAlgorithm.Parameters).GetOctets();
            var sm4 = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()));
            sm4.Init(false, new ParametersWithIV(new KeyParameter(sm4Key), iv));
            return Encoding.UTF8.GetString(sm4.DoFinal(info.EncryptedContent.GetOctets()));
        }
    }

    public static class Program
    {
        /// <summary>CACloudService [port] [--autoscan]: serves until Enter; the signature secret is the ini's.</summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 20311;
            using (var server = new CACloudServer(port, "loopback-signature-secret") { AutoScan = args.Contains("--autoscan") })
            {
                server.Start();
                Console.WriteLine("CA cloud service on " + server.Prefix + " (app-api, cashare)");
                Console.ReadLine();
            }
        }
    }
}
