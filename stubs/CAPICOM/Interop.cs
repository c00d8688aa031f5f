// Stand-in for CAPICOM (COM, Windows only): the interop types 032 calls, working over the machine's certificate
// store (X509Store "My") and CMS (EnvelopedCms/SignedCms). Strings are handled as CAPICOM's BSTRs (UTF-16).
// The caller embeds the type library's enums (TypeIdentifier), so enum arguments arrive here as objects. Only the
// values the caller passes are handled: certificates found by key usage in the current user's store, Base64
// output, a random value as a binary string, signatures checked without the chain, the signing-time attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CAPICOM
{
    public interface ICertificate2
    {
        string SubjectName { get; }
        string IssuerName { get; }
        string SerialNumber { get; }
        string Export(object EncodingType);
        string GetInfo(object InfoType);
    }

    public class Certificate : ICertificate2
    {
        internal X509Certificate2 X509;
        public Certificate() { }
        internal Certificate(X509Certificate2 cert) { X509 = cert; }
        private X509Certificate2 Cert
        {
            get
            {
                if (X509 == null) throw new CryptographicException("证书对象未初始化");
                return X509;
            }
        }
        public string SubjectName => Cert.Subject;
        public string IssuerName => Cert.Issuer;
        public string SerialNumber => Cert.SerialNumber;
        /// <summary>Base64 (CAPICOM_ENCODE_BASE64).</summary>
        public string Export(object EncodingType) => Convert.ToBase64String(Cert.RawData);
        /// <summary>The subject's simple name (CAPICOM_CERT_INFO_SUBJECT_SIMPLE_NAME).</summary>
        public string GetInfo(object InfoType) => Cert.GetNameInfo(X509NameType.SimpleName, false);
    }

    /// <summary>1-based collection, as in CAPICOM.</summary>
    public interface ICertificates2
    {
        int Count { get; }
        dynamic this[int Index] { get; }
        ICertificates2 Find(object FindType, object varCriteria, bool bFindValidOnly);
        void Remove(object Index);
        ICertificates2 Select(string Title, string DisplayString, bool bMultiSelect);
    }

    public class Certificates : ICertificates2
    {
        private readonly List<Certificate> items;
        internal Certificates(IEnumerable<Certificate> certs) { items = certs.ToList(); }
        public int Count => items.Count;
        public dynamic this[int Index] => items[Index - 1];
        /// <summary>By key usage (CAPICOM_CERTIFICATE_FIND_KEY_USAGE), valid or not.</summary>
        public ICertificates2 Find(object FindType, object varCriteria, bool bFindValidOnly)
        {
            var wanted = (X509KeyUsageFlags)Convert.ToInt32(varCriteria);
            return new Certificates(items.Where(c => c.X509.Extensions.OfType<X509KeyUsageExtension>().Any(k => (k.KeyUsages & wanted) == wanted)));
        }
        public void Remove(object Index) { items.RemoveAt(Convert.ToInt32(Index) - 1); }
        /// <summary>No selection dialog here: every certificate of the collection is kept, the first one counts.</summary>
        public ICertificates2 Select(string Title, string DisplayString, bool bMultiSelect) { return new Certificates(items); }
    }

    public interface IStore3
    {
        object Certificates { get; }
        void Open(object StoreLocation, string StoreName, object OpenMode);
    }

    public class Store : IStore3
    {
        private Certificates certs;
        public object Certificates => certs;
        /// <summary>Read-only, the current user's store (CAPICOM_CURRENT_USER_STORE).</summary>
        public void Open(object StoreLocation, string StoreName, object OpenMode)
        {
            var store = new X509Store(StoreName, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                certs = new Certificates(store.Certificates.Cast<X509Certificate2>().Select(c => new Certificate(c)));
            }
            finally
            {
                store.Close();
            }
        }
    }

    public interface IUtilities
    {
        string GetRandom(int Length, object EncodingType);
        string BinaryToHex(string BinaryString);
    }

    public class Utilities : IUtilities
    {
        /// <summary>As a "binary string" (CAPICOM_ENCODE_BINARY): one byte per character, as CAPICOM returns in its BSTRs.</summary>
        public string GetRandom(int Length, object EncodingType)
        {
            var bytes = new byte[Length];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(bytes);
            return new string(bytes.Select(b => (char)b).ToArray());
        }

        public string BinaryToHex(string BinaryString)
        {
            var sb = new StringBuilder(BinaryString.Length * 2);
            foreach (var c in BinaryString) sb.Append(((byte)c).ToString("X2"));
            return sb.ToString();
        }
    }

    public class Recipients
    {
        internal readonly List<Certificate> Items = new List<Certificate>();
        public void Add(ICertificate2 pVal) { Items.Add((Certificate)pVal); }
    }

    public interface IEnvelopedData
    {
        string Content { get; set; }
        Recipients Recipients { get; }
        string Encrypt(object EncodingType);
        void Decrypt(string EnvelopedMessage);
    }

    public class EnvelopedData : IEnvelopedData
    {
        public string Content { get; set; }
        public Recipients Recipients { get; } = new Recipients();

        public string Encrypt(object EncodingType)
        {
            var cms = new EnvelopedCms(new ContentInfo(Encoding.Unicode.GetBytes(Content ?? string.Empty)));
            var recipients = new CmsRecipientCollection();
            foreach (var cert in Recipients.Items) recipients.Add(new CmsRecipient(cert.X509));
            cms.Encrypt(recipients);
            return Convert.ToBase64String(cms.Encode());
        }

        public void Decrypt(string EnvelopedMessage)
        {
            var cms = new EnvelopedCms();
            cms.Decode(Convert.FromBase64String(EnvelopedMessage));
            var extra = new X509Certificate2Collection(Recipients.Items.Select(c => c.X509).ToArray());
            cms.Decrypt(extra);
            Content = Encoding.Unicode.GetString(cms.ContentInfo.Content);
        }
    }

    public class Attribute
    {
        public object Name { get; set; }
        public object Value { get; set; }
    }

    public class Attributes
    {
        internal readonly List<Attribute> Items = new List<Attribute>();
        public void Add(Attribute pVal) { Items.Add(pVal); }
    }

    public class Signer
    {
        public ICertificate2 Certificate { get; set; }
        public Attributes AuthenticatedAttributes { get; } = new Attributes();
    }

    public class SignedData
    {
        public string Content { get; set; }

        public string Sign(Signer pSigner, bool bDetached, object EncodingType)
        {
            var cms = new SignedCms(new ContentInfo(Encoding.Unicode.GetBytes(Content ?? string.Empty)), bDetached);
            var signer = new CmsSigner(((Certificate)pSigner.Certificate).X509);
            foreach (var attr in pSigner.AuthenticatedAttributes.Items)
                signer.SignedAttributes.Add(new Pkcs9SigningTime(Convert.ToDateTime(attr.Value)));
            cms.ComputeSignature(signer);
            return Convert.ToBase64String(cms.Encode());
        }

        /// <summary>An attached signature; with CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE (1) the signer's certificate
        /// chain is checked too, with CAPICOM_VERIFY_SIGNATURE_ONLY (0) it is not.</summary>
        public void Verify(string SignedMessage, bool bDetached, object VerifyFlag)
        {
            var cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(SignedMessage));
            cms.CheckSignature(Convert.ToInt32(VerifyFlag) == 0);
            Content = Encoding.Unicode.GetString(cms.ContentInfo.Content);
        }
    }
}
