/*
 * Forwards each security operation to a handler created by Provider, which must be set before any
 * call. Execute builds its handler from the config node, model and directory and reports back
 * through msg. The certificate-name lookup, extension read and signature check each use a handler
 * created without arguments.
 */
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using System.Xml;
using System.Web.Services;
using System.Windows.Forms;

namespace DALMELIO.Core.Security
{
    public class SecurityManger
    {
        private static readonly string LockString = string.Intern("48000D34-AE06-4C53-BBE3-30644FD61BC1");
        public ISecurityHandleProvider Provider { get; set; }
        public bool Execute(XmlNode config, BaseDataModel model, string dir, ref string msg)
        {
            return Provider.CreateHandler(config, model, dir).Execute(ref msg);
        }
        public string GetCAName(string CAissuer, string CAkeyUsage)
        {
            return Provider.CreateHandler().GetCAName(CAissuer, CAkeyUsage);
        }
        public string GetCertExtensionByOid()
        {
            return Provider.CreateHandler().GetCertExtensionByOid();
        }
        public bool VerifySign(string file, string key)
        {
            return Provider.CreateHandler().VerifySign(file, key);
        }
    }
}
