/*
 * Encrypts, decrypts, signs and verifies through one XTXApp COM object created in the constructor,
 * against a single fixed certificate container. Every method except VerifySign checks the
 * container's login state, logs in with a fixed PIN if needed, checks again and returns null if
 * login still fails. Encrypt and GetEncryptPublicKey export the exchange certificate, while Sign
 * and GetSignPublicKey export the user certificate. Encrypt and Sign put the certificate, a
 * SOF_GetCertInfo value and the output together in a PublicKeyArgs.
 */
using Garronix.Ca.SignUserControl.Model;
using XTXAppCOMLib;

namespace Garronix.Ca.SignUserControl.Bjca
{
    public class BjcaEncryptService : IEncryptService
    {
        private XTXApp axXTXApp1;
        /// <summary>
        /// Container identifier passed to every login, export, decrypt and sign call.
        /// </summary>
        private string certID = @"MSSPDefaultContainer/msspDev000000000000000000";
        public BjcaEncryptService()
        {
            axXTXApp1 = new XTXApp();
        }

        public string Decrypt(string encData)
        {
            bool isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                axXTXApp1.SOF_Login(certID, "111111");
            // The result of SOF_Login is not read, so this second SOF_IsLogin decides whether to
            // continue.
            isLogin = axXTXApp1.SOF_IsLogin(certID);

            if (!isLogin)
                return null;

            var decResult = axXTXApp1.SOF_DecryptData(certID, encData);
            return decResult;
        }

        public PublicKeyArgs Encrypt(string sourceData)
        {
            bool isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                axXTXApp1.SOF_Login(certID, "111111");
            isLogin = axXTXApp1.SOF_IsLogin(certID);

            if (!isLogin)
                return null;
           
            // Encryption uses the exported exchange certificate rather than the container, and
            // that certificate is returned as PublicKey with the ciphertext.
            var userCert = axXTXApp1.SOF_ExportExChangeUserCert(certID);
            // The value SOF_GetCertInfo returns for index 2 is stored as CaSerialNumber without
            // further parsing.
            var caSerialNumber = axXTXApp1.SOF_GetCertInfo(userCert, 2);
            var encResult =  axXTXApp1.SOF_EncryptData(userCert, sourceData);
            PublicKeyArgs publicKeyArgs = new PublicKeyArgs();
            publicKeyArgs.PublicKey = userCert;
            publicKeyArgs.CaSerialNumber = caSerialNumber;
            publicKeyArgs.EncryptOrSignData = encResult;
            return publicKeyArgs;
        }

        public string GetEncryptPublicKey()
        {
            bool isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                axXTXApp1.SOF_Login(certID, "111111");
            isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                return null;
            var userCert = axXTXApp1.SOF_ExportExChangeUserCert(certID);
            return userCert;
        }

        public string GetSignPublicKey()
        {
            bool isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                axXTXApp1.SOF_Login(certID, "111111");
            isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                return null;
            var userCert = axXTXApp1.SOF_ExportUserCert(certID);
            return userCert;
        }

        public PublicKeyArgs Sign(string sourcedata)
        {
            bool isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                axXTXApp1.SOF_Login(certID, "111111");
            isLogin = axXTXApp1.SOF_IsLogin(certID);
            if (!isLogin)
                return null;
            // The signature comes from the container's key, and the user certificate exported next
            // is returned so the caller can verify it.
            var signResult = axXTXApp1.SOF_SignData(certID, sourcedata);
            var userCert = axXTXApp1.SOF_ExportUserCert(certID);
            var caSerialNumber = axXTXApp1.SOF_GetCertInfo(userCert, 2);
            PublicKeyArgs publicKeyArgs = new PublicKeyArgs();
            publicKeyArgs.PublicKey = userCert;
            publicKeyArgs.CaSerialNumber = caSerialNumber;
            publicKeyArgs.EncryptOrSignData = signResult;
            return publicKeyArgs;
        }

        public bool VerifySign(string signPublicKey, string sourcedata, string signData)
        {
            // Needs no login because verification uses only the certificate the caller supplies,
            // such as PublicKey from a Sign result.
            return axXTXApp1.SOF_VerifySignedData(signPublicKey, sourcedata, signData);
        }
    }
}
