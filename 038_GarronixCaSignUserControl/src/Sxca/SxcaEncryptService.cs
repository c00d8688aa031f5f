/*
 * Implements IEncryptService over P11Helper, converting between UTF-8 text and the Base64 the
 * helper expects. Encrypt and VerifySign Base64-encode the UTF-8 bytes of their input, and Decrypt
 * decodes the helper's Base64 output back to text. Sign passes its text unchanged. A helper result
 * of 0 yields the filled value, and anything else yields null.
 */
using System;
using System.Text;
using Garronix.Ca.SignUserControl.Model;

namespace Garronix.Ca.SignUserControl.Sxca
{
    public class SxcaEncryptService : IEncryptService
    {
        private P11Helper p11helper;
        public SxcaEncryptService()
        {
            p11helper = new P11Helper();
        }
        public string Decrypt(string encData)
        {
            string msg = string.Empty;
            int retCode = p11helper.QRDecrypt(encData, ref msg);
            if (retCode == 0)
            {
                string source = string.Empty;
                // FromBase64String sits outside the try, so malformed helper output throws to the
                // caller, and the catch covers only the UTF-8 decoding.
                byte[] base64EncodedBytes = Convert.FromBase64String(msg);
                try
                {
                    source = Encoding.UTF8.GetString(base64EncodedBytes);
                }
                catch
                {
                    source = null;
                }
                return source;
            }
            else
                return null;
        }

        public PublicKeyArgs Encrypt(string sourceData)
        {
            PublicKeyArgs publicKeyArgs = new PublicKeyArgs();
            // For example, "abc" becomes bytes 61 62 63 and then "YWJj" before reaching the
            // helper.
            var temp64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(sourceData));
            int retCode = p11helper.QREncrypt(temp64, ref publicKeyArgs);
            if (retCode == 0)
                return publicKeyArgs;
            else
                return null;
        }

        public PublicKeyArgs Sign(string sourcedata)
        {
            PublicKeyArgs publicKeyArgs = new PublicKeyArgs();
            string msg = string.Empty;
            int retCode = p11helper.QRSign(sourcedata, ref publicKeyArgs);
            if (retCode == 0)
                return publicKeyArgs;
            else
                return null;
        }

        public bool VerifySign(string signPublicKey, string sourcedata, string signData)
        {
            bool retCode = false; 
            string msg = string.Empty;
            var temp64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(sourcedata));
            // Only the Base64 source and the signature reach the helper, and its bool result is
            // returned as is.
            retCode = p11helper.Pkcs7VerifyOnLine(temp64, signData, ref msg);
            return retCode;
        }
    }
}
