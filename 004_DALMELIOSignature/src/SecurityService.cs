/*
 * Implements ISecurity with file signing based on an MD5 hash of file content, RC4 file encryption
 * under a random key, and fixed certificate identity strings. The text and MD5 signing methods and
 * the certificate encryption methods throw NotImplementedException. InitService does no setup and
 * always returns true.
 */
using DALMELIO.Framework;
using System;
using System.Text;

namespace DALMELIO.Signature
{
    public class SecurityService : ISecurity, IRegionService
    {
        public IntPtr ParentHandle { get; set; }

        public bool InitService()
        {
            return true;
        }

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
            // The signature is the Base64 form of the UTF-8 bytes of a fixed prefix joined to the
            // file's MD5 hash, so equal file content always gives an equal signature.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes($"GEB7DEMO:{SecurityHelper.MD5FileHash(file)}"));
        }

        public bool VerifySignFile(string file, string sign, string key)
        {
            // Verification rebuilds the signature exactly as SignFile does and compares strings,
            // so the result depends only on the file content and sign.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes($"GEB7DEMO:{SecurityHelper.MD5FileHash(file)}")) == sign;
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
            // The random key string goes to RC4 unchanged, and the caller gets back only its
            // Base64 encoding.
            var key = SecurityHelper.GetRandom(128);
            SecurityHelper.RC4EncryptFile(source, dest, key);
            //返回的秘钥需要经过秘钥加密，在这里不做秘钥加密，采用base64编码
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        public void DecryptFile(string source, string dest, string key)
        {
            // Reverses EncryptFile's key encoding, so a key that is not valid Base64 makes
            // Convert.FromBase64String throw FormatException.
            var skey = Encoding.UTF8.GetString(Convert.FromBase64String(key));
            SecurityHelper.RC4DecryptFile(source, dest, skey);
        }

        public string GetIssuer()
        {
            return "EXAMPLECORP";
        }

        public string GetCASerial()
        {
            return "DEMO_SN1234567890";
        }

        public string GetCAName()
        {
            return "示例公司演示专用名称";
        }

        public string GetPublicSignKey()
        {
            // GetCAName is constant, so this key never changes and differs from
            // GetPublicEncryptKey only in its prefix.
            return $"DEMO_PSK{Convert.ToBase64String(Encoding.UTF8.GetBytes(SecurityHelper.MD5StringHash(GetCAName())))}";
        }

        public string GetPublicEncryptKey()
        {
            return $"DEMO_PEK{Convert.ToBase64String(Encoding.UTF8.GetBytes(SecurityHelper.MD5StringHash(GetCAName())))}";
        }

        public string GetEncryptCertSN()
        {
            return "DEMO_E_SN1234567890";
        }

        public string GetSignCertSN()
        {
            return "DEMO_S_SN1234567890";
        }
    }
}
