using DALMELIO.Core.Security;
using DALMELIO.Core.ViewModels;
using System.Xml;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// Forwards to the provider held by SecurityManger. Call SetProvider first, because every
    /// method except GetCAName dereferences Provider directly.
    /// </summary>
    public static class SecurityHelper
    {
        private static SecurityManger Manger = Singleton<SecurityManger>.GetInstance();

        /// <summary>
        /// Replaces the provider used by every method of this class.
        /// </summary>
        public static void SetProvider(ISecurityHandleProvider provider)
        {
            Manger.Provider = provider;
        }

        public static bool Execute(XmlNode config, BaseDataModel model, string dir, ref string msg)
        {
            // Only Execute passes config, model and dir to CreateHandler. The other calls use the
            // parameterless overload.
            return Manger.Provider.CreateHandler(config, model, dir).Execute(ref msg);
        }

        /// <summary>
        /// 解密数据包
        /// </summary>
        /// <param name="inEncFile">In enc file.</param>
        /// <param name="outZipFile">Out zip file.</param>
        /// <param name="caInfoXMLFile">Ca info xml file.</param>
        /// <param name="message">Message.</param>
        public static bool Decrypt(string inEncFile, string outZipFile, string caInfoXMLFile, ref string message)
        {
            return Manger.Provider.CreateHandler().Decrypt(inEncFile, outZipFile, caInfoXMLFile, ref message);
        }

        /// <summary>
        /// 验证文件签名
        /// </summary>
        /// <returns><c>true</c>, if sign file was verifyed, <c>false</c> otherwise.</returns>
        /// <param name="verifyFile">Verify file.</param>
        /// <param name="caInfoXMLFile">Ca info xml file.</param>
        /// <param name="message">Message.</param>
        public static bool VerifySign(string verifyFile, string caInfoXMLFile, ref string message)
        {
            return Manger.Provider.CreateHandler().VerifySign(verifyFile, caInfoXMLFile, ref message);
        }

        /// <summary>
        /// 取CA名
        /// </summary>
        /// <param name="CAissuer">CAissuer.</param>
        /// <param name="CAkeyUsage">CAkey usage.</param>
        public static string GetCAName(string CAissuer, string CAkeyUsage)
        {
            // With no provider set, this returns null instead of throwing.
            if (Manger.Provider == null) return null;
            return Manger.Provider.CreateHandler().GetCAName(CAissuer, CAkeyUsage);
        }

        /// <summary>
        /// 获取证书扩展顶
        /// </summary>
        /// <returns>The cert exetension by original identifies.</returns>
        public static string GetCertExtensionByOid()
        {
            return Manger.Provider.CreateHandler().GetCertExtensionByOid();
        }


        public static bool VerifySign(string file, string key)
        {
            return Manger.Provider.CreateHandler().VerifySign(file, key);
        }
    }


}
