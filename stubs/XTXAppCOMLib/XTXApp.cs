// Stand-in for XTXAppCOMLib.XTXApp (the CA key's COM client, Windows only): a software token. It holds one RSA key
// pair and a self-signed certificate made when first used; login, export, encrypt, decrypt, sign and verify all
// compute from their input with that key pair.
using System;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace XTXAppCOMLib
{
    public class XTXApp
    {
        private static readonly object sync = new object();
        private static AsymmetricCipherKeyPair keyPair;
        private static X509Certificate cert;
        private bool loggedIn;

        private static void EnsureToken()
        {
            lock (sync)
            {
                if (keyPair != null) return;
                var random = new SecureRandom();
                var gen = new RsaKeyPairGenerator();
                gen.Init(new KeyGenerationParameters(random, 2048));
                keyPair = gen.GenerateKeyPair();
                var certGen = new X509V3CertificateGenerator();
                var name = new X509Name("CN=Software Token,O=Software Token");
                certGen.SetSerialNumber(BigInteger.ProbablePrime(64, random));
                certGen.SetIssuerDN(name);
                certGen.SetSubjectDN(name);
                certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                certGen.SetNotAfter(DateTime.UtcNow.AddYears(1));
                certGen.SetPublicKey(keyPair.Public);
                cert = certGen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keyPair.Private, random));
            }
        }

        private static X509Certificate ParseCert(string certB64) => new X509CertificateParser().ReadCertificate(Convert.FromBase64String(certB64));

        public bool SOF_IsLogin(string CertID) => loggedIn;

        public bool SOF_Login(string CertID, string PassWd)
        {
            EnsureToken();
            loggedIn = !string.IsNullOrEmpty(PassWd);
            return loggedIn;
        }

        public string SOF_ExportUserCert(string CertID)
        {
            EnsureToken();
            return Convert.ToBase64String(cert.GetEncoded());
        }

        public string SOF_ExportExChangeUserCert(string CertID) => SOF_ExportUserCert(CertID);

        /// <summary>The certificate's serial number (hex): Type 2, the only one the callers ask for.</summary>
        public string SOF_GetCertInfo(string Cert, short Type) => ParseCert(Cert).SerialNumber.ToString(16).ToUpperInvariant();

        public string SOF_EncryptData(string Cert, string InData)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(true, ParseCert(Cert).GetPublicKey());
            var data = Encoding.UTF8.GetBytes(InData ?? string.Empty);
            return Convert.ToBase64String(engine.ProcessBlock(data, 0, data.Length));
        }

        public string SOF_DecryptData(string CertID, string InData)
        {
            if (!loggedIn) return null;
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(false, keyPair.Private);
            var data = Convert.FromBase64String(InData);
            return Encoding.UTF8.GetString(engine.ProcessBlock(data, 0, data.Length));
        }

        public string SOF_SignData(string CertID, string InData)
        {
            if (!loggedIn) return null;
            var signer = SignerUtilities.GetSigner("SHA256WITHRSA");
            signer.Init(true, keyPair.Private);
            var data = Encoding.UTF8.GetBytes(InData ?? string.Empty);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        public bool SOF_VerifySignedData(string Cert, string InData, string SignValue)
        {
            var signer = SignerUtilities.GetSigner("SHA256WITHRSA");
            signer.Init(false, ParseCert(Cert).GetPublicKey());
            var data = Encoding.UTF8.GetBytes(InData ?? string.Empty);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(Convert.FromBase64String(SignValue));
        }
    }
}
