/*
 * Runs one configured crypto step and records its result in a data model. The constructor reads
 * the Source, Dest and Type attributes from an XML element. Execute then dispatches on Type: it
 * can fetch a certificate, generate a random key, sign a file, encrypt a model value one or more
 * times, or RC4-encrypt a file. Model keys or file names under WorkDir come from Source and Dest,
 * and results are written back to the model under Dest. The remaining members mostly pass through
 * to CryptoHelper.
 */
using System;
using System.IO;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Security;
using DALMELIO.Security.Util;

namespace DALMELIO.Security.Command
{
    public class SecurityHandler : ISecurityHandler
    {
        public string CryptoType { get; set; }

        public BaseDataModel Model { get; set; }

        public string WorkDir { get; set; }

        private string _dest;
        public string Dest
        {
            get { return _dest; }
            set { _dest = value; }
        }

        public string Source { get; set; }
        public XmlNode Config { get; set; }

        /// <summary>
        /// Config must be an XmlElement, otherwise the cast yields null and GetAttribute throws; a
        /// missing attribute becomes an empty string, so an absent Type matches no branch in
        /// Execute.
        /// </summary>
        public SecurityHandler(XmlNode config, BaseDataModel model, string dir)
        {
            this.Config = config;
            this.Model = model;
            this.WorkDir = dir;
            Source = (config as XmlElement).GetAttribute("Source");
            Dest = (config as XmlElement).GetAttribute("Dest");
            CryptoType = (config as XmlElement).GetAttribute("Type");
        }

        /// <summary>
        /// Leaves Model, Config and CryptoType null, so Execute fails inside its try block and
        /// returns false with the exception message.
        /// </summary>
        public SecurityHandler()
        {
        }

        /// <summary>
        /// Returns true with no work when the model has no "CA颁发者" value or when CryptoType matches
        /// none of the branches; any exception becomes false with msg set.
        /// </summary>
        public bool Execute(ref string msg)
        {
            try
            {
                var caname = Model.GetValue("CA颁发者").ToSafeString();
                if (String.IsNullOrEmpty(caname))
                {
                    return true;
                }
                // The comparison is exact and case-sensitive; the certificate branches differ only
                // in which key-type model value they pass.
                if (CryptoType.Equals("签名公钥"))
                {
                    var cert = CryptoHelper.GetUserCertificateB64Cer(caname, Model.GetValue("CA签名密钥类型").ToSafeString());
                    Model.SetValue(Dest, cert);
                }
                else if (CryptoType.Equals("加密公钥"))
                {
                    var cert = CryptoHelper.GetUserCertificateB64Cer(caname, Model.GetValue("CA加密密钥类型").ToSafeString());
                    Model.SetValue(Dest, cert);
                }
                else if (CryptoType.Equals("加密密钥"))
                {
                    var key = CryptoHelper.GenRand();
                    Model.SetValue(Dest, key);
                }
                else if (CryptoType.Equals("公钥签名"))
                {
                    var signedit = CryptoHelper.SignFile(Path.Combine(WorkDir, Source), caname, Model.GetValue("CA签名密钥类型").ToSafeString());
                    Model.SetValue(Dest, signedit);
                }
                else if (CryptoType.Equals("公钥加密"))
                {
                    // A zero from ToSafeInt is raised to 1, but a negative count skips the loop
                    // and stores the source value unchanged; Times="3" encrypts the output of each
                    // pass again, giving three layers.
                    var times= (Config as XmlElement).GetAttribute("Times").ToSafeInt(0);
                    if (times==0)
                    {
                        times = 1; //缺省一次加密
                    }
                    var enc = Model.GetValue(Source).ToSafeString();
                    for (var i = 0; i < times; i++)
                    {
                        enc = CryptoHelper.EncryptDatabyCert(enc, caname, Model.GetValue("CA加密密钥类型").ToSafeString());
                    }
                    Model.SetValue(Dest, enc);
                }
                else if (CryptoType.Equals("RC4加密"))
                {
                    // Key names a model field that holds the password, and here Source and Dest
                    // are file names under WorkDir rather than model keys.
                    var password = (Config as XmlElement).GetAttribute("Key");
                    CryptoHelper.RC4EncryptFile(Path.Combine(WorkDir, Source), Path.Combine(WorkDir, Dest), Model.GetValue(password).ToSafeString());
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        public virtual string GetCAName(string issuer, string keyUsage)
        {
            return CryptoHelper.GetCAName(issuer, keyUsage);
        }

        public string GetCertExtensionByOid()
        {
            return CryptoHelper.GetCertExtensionByOid();
        }

        public bool VerifySign(string file, string key)
        {
            return CryptoHelper.VerifySign(file, key);
        }
       
        /// <summary>
        /// Only copies the file; File.Copy throws instead of overwriting if outZipFile already
        /// exists.
        /// </summary>
        public virtual bool Decrypt(string inEncFile, string outZipFile, string caInfoXMLFile, ref string message)
        {
            System.IO.File.Copy(inEncFile, outZipFile);
            return true;
        }

        /// <summary>
        /// Loading or parsing errors are not caught here, and a missing signature node passes null
        /// as the key.
        /// </summary>
        public virtual bool VerifySign(string verifyFile, string caInfoXMLFile, ref string message)
        {
            var caInfo = new XmlDocument();
            caInfo.Load(caInfoXMLFile);
            if (VerifySign(verifyFile, caInfo.DocumentElement.SelectSingleNode("文件数字信息/数字签名")?.InnerText))
                return true;
            message = "校验签名失败！";
            return false;
        }
    }
}
