// Stand-in for HebcaP11XLib (CA certificate COM library, Windows only). The component needs a vendor licence; no
// licence is valid here, so CertMgr refuses to create certificates, as the component does with a wrong licence.
// Cert itself reads a certificate and encrypts to its SM2 public key (BouncyCastle.Cryptography).
using System;
using System.Runtime.InteropServices;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace HebcaP11XLib
{
    [Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")]
    public class CertMgr
    {
        public string Licence { get; set; }

        public Cert CreateCertFromB64(string b64)
        {
            throw new COMException("组件授权无效");
        }
    }

    public class Cert
    {
        private readonly X509Certificate x509;

        public Cert(string b64)
        {
            x509 = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(b64));
        }

        public string GetSerialNumberHex() => x509.SerialNumber.ToString(16).ToUpperInvariant();

        /// <summary>SM2 encryption (C1C3C2) of the Base64 input's bytes; the result is Base64.</summary>
        public string GMEncryptB64(string dataB64)
        {
            var engine = new SM2Engine(SM2Engine.Mode.C1C3C2);
            engine.Init(true, new ParametersWithRandom(x509.GetPublicKey(), new SecureRandom()));
            var data = Convert.FromBase64String(dataB64);
            return Convert.ToBase64String(engine.ProcessBlock(data, 0, data.Length));
        }
    }
}
