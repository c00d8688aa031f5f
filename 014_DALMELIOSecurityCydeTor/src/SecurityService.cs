/*
 * Exposes the CA lock operations to the framework through its security and region service
 * interfaces. Each supported call is forwarded to CryptoHelper's static methods, so every instance
 * uses the same shared component. The MD5 and text operations throw NotImplementedException, and
 * the two certificate serial getters return empty strings. A false result from file encryption or
 * decryption is turned into an exception.
 */
using DALMELIO.Framework;
using System;

namespace DALMELIO.Security.CydeTor
{
    public class SecurityService : DALMELIO.Framework.ISecurity, DALMELIO.Framework.IRegionService
    {
        public IntPtr ParentHandle { get; set; }


        #region IService 成员

        /// <summary>
        /// Does no setup and always reports success; the component is created by CryptoHelper's
        /// static constructor when the first lock operation runs.
        /// </summary>
        public bool InitService()
        {


            return true;
        }

        #endregion

        #region ISecurity 成员

        public string SignMD5(string md5)
        {

            throw new NotImplementedException("未实现该功能");
        }

        public bool VerifySignMD5(string md5, string sign, string key)
        {
            throw new NotImplementedException("未实现该功能");
        }

        public string SignFile(string file)
        {
            return CryptoHelper.SignFile(file);
        }

        public bool VerifySignFile(string file, string sign, string key)
        {
            return CryptoHelper.VerifySign(file, sign);
        }

        public string EncryptByCert(string text)
        {
            throw new NotImplementedException("未实现该功能");
        }

        public string EncryptByCertKey(string text, string pkey)
        {
            throw new NotImplementedException("未实现该功能");
        }

        public string DecryptByCert(string text, string certid = null)
        {
            throw new NotImplementedException("未实现该功能");
        }

        public string EncryptFile(string source, string dest)
        {

            string key;
            // The envelope returned as the key must be passed unchanged to DecryptFile to reverse
            // this encryption.
            if (!CryptoHelper.EncryptFile(source, dest, out key))
                throw new Exception("未能加密，请确认CA密钥及有效期");

            return key;
        }

        public void DecryptFile(string source, string dest, string key)
        {

            // A false result becomes an exception here, so a failed decryption is reported to the
            // caller.
            if (!CryptoHelper.DeEncryptFile(source, dest, key))
                throw new Exception("未能解密，请确认CA密钥及有效期");

        }




        public string GetIssuer()
        {
            return CryptoHelper.GetIssuer();
        }

        public string GetCASerial()
        {
            return CryptoHelper.GetSerialNumber();
        }

        public string GetCAName()
        {
            return CryptoHelper.GetCAName();
        }

        /// <summary>
        /// Both public key getters return the same certificate content from GetCertInfo.
        /// </summary>
        public string GetPublicSignKey()
        {
            return CryptoHelper.GetCertInfo();
        }

        public string GetPublicEncryptKey()
        {
            return CryptoHelper.GetCertInfo();
        }

        /// <summary>
        /// No separate encryption or signing certificate serial is read; both getters return an
        /// empty string.
        /// </summary>
        public string GetEncryptCertSN()
        {
            return string.Empty;
        }

        public string GetSignCertSN()
        {
            return string.Empty;
        }

		#endregion
	}
}
