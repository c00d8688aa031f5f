/*
 * Wraps exports of a native DLL and a COM CertMgr to encrypt, decrypt, sign and verify. Each
 * public method copies its strings into StringBuilders, calls the native function and treats 1 as
 * success. It then returns 0 or true on success and -1 or false otherwise, catching exceptions
 * instead of throwing. QREncrypt and QRSign also load the certificate returned by the native call
 * into CertMgr to read its hex serial number, and QREncrypt encrypts with that certificate.
 * Results go into a PublicKeyArgs or message passed by ref, which callers should read only when
 * the method returns 0.
 */
using HebcaP11XLib;
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Garronix.Ca.SignUserControl.Model;

namespace Garronix.Ca.SignUserControl.Sxca
{
    public class P11Helper
    {
        /// <summary>
        /// Output StringBuilders are created with capacity 2084, which sets the buffer the
        /// marshaller hands to native code for writing.
        /// </summary>
        [DllImport("SNCAQRUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int16 QRGetEncPubLicCert(StringBuilder encCert);
        [DllImport("SNCAQRUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int16 QRDecrypt(StringBuilder encData, StringBuilder sourceData64);
        [DllImport("SNCAQRUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int16 QRSign(StringBuilder sourceData, StringBuilder SignCert, StringBuilder SignData);
        [DllImport("SNCAQRUtil.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int16 Pkcs7VerifyOnLine(StringBuilder signedData, StringBuilder sourceData64);

        /// <summary>
        /// Licence string assigned to each CertMgr before it parses a certificate.
        /// </summary>
        private string strLicence = "YOUR_LICENCE_KEY";
        public P11Helper()
        {
        }
        public int QREncrypt(string sourceData64, ref PublicKeyArgs publicKeyArgs)
        {
            // Starts at -1 and becomes 0 only after the certificate has been fetched, parsed and
            // used for encryption.
            int retCode = -1;
            try
            {
                StringBuilder sbEncCert = new StringBuilder(2084);
                Int16 ret = 1;
                ret = QRGetEncPubLicCert(sbEncCert);
                if (ret == 1)
                {
                    var publickey = sbEncCert.ToString();
                    publicKeyArgs.PublicKey = publickey;
                    System.Threading.Thread.Sleep(1000);
                    // Creates CertMgr from its registered COM class id. The licence must be set
                    // before CreateCertFromB64 is called.
                    Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                    CertMgr p11Login = (CertMgr)Activator.CreateInstance(type);
                    p11Login.Licence = strLicence;
                    Cert newCert = p11Login.CreateCertFromB64(publickey);
                    if (newCert != null)
                    {
                        var casn = newCert.GetSerialNumberHex();
                        publicKeyArgs.CaSerialNumber = casn;
                        // The input is already Base64. If the certificate fails to parse,
                        // PublicKey is still set but the method returns -1.
                        publicKeyArgs.EncryptOrSignData = newCert.GMEncryptB64(sourceData64);
                        retCode = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                retCode = -1;
            }
            return retCode;
        }
        /// <summary>
        /// 解密工具
        /// </summary>
        /// <param name="encData">密文</param>
        /// <param name="msg">成功则返回以 Base64 编码的解密原文,异常时返回异常信息</param>
        public int QRDecrypt(string encData, ref string msg)
        {
            int retCode = -1;
            try
            {
                StringBuilder sbEncData = new StringBuilder(2084);
                sbEncData.Append(encData);
                StringBuilder sbSourceData64 = new StringBuilder(2084);
                // The StringBuilder arguments select the private native QRDecrypt, not this string
                // overload of the same name.
                Int16 ret = QRDecrypt(sbEncData, sbSourceData64);
                if (ret == 1)
                {
                    // On success msg holds Base64 plaintext. A native failure leaves msg untouched
                    // and returns -1.
                    msg = sbSourceData64.ToString();
                    retCode = 0;
                }
            }
            catch (Exception ex)
            {
                // An exception puts its message in msg while retCode stays -1.
                msg = ex.Message;
            }
            return retCode;
        }
        /// <summary>
        /// 签名工具
        /// </summary>
        /// <param name="sourceData">源数据</param>
        /// <param name="publicKeyArgs">成功则写入签名结果、签名证书与证书序列号</param>
        public int QRSign(string sourceData, ref PublicKeyArgs publicKeyArgs)
        {
            int retCode = -1;
            try
            {
                StringBuilder sbSourceData = new StringBuilder(2084);
                sbSourceData.Append(sourceData);
                StringBuilder sbSignData = new StringBuilder(2084);
                StringBuilder sbPublicKey = new StringBuilder(2084);
                // The native call fills both the signature and the signing certificate, and
                // StringBuilder arguments select the extern overload.
                Int16 ret = QRSign(sbSourceData, sbPublicKey, sbSignData);
                if (ret == 1)
                {
                    publicKeyArgs.EncryptOrSignData = sbSignData.ToString();
                    var publicKey = sbPublicKey.ToString();
                    publicKeyArgs.PublicKey = publicKey;
                    System.Threading.Thread.Sleep(100);
                    Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                    CertMgr p11Login = (CertMgr)Activator.CreateInstance(type);
                    p11Login.Licence = strLicence;
                    Cert newCert = p11Login.CreateCertFromB64(publicKey);
                    if (newCert != null)
                    {
                        var casn = newCert.GetSerialNumberHex();
                        publicKeyArgs.CaSerialNumber = casn;
                    }
                    // Success depends only on the native result, so a certificate that fails to
                    // parse leaves CaSerialNumber unset but still returns 0.
                    retCode = 0;
                }
            }
            catch (Exception ex)
            {
            }
            return retCode;
        }
        /// <summary>
        /// Pkcs7验签
        /// </summary>
        public bool Pkcs7VerifyOnLine(string source, string signedData, ref string msg)
        {
            bool retCode = false;
            try
            {
                StringBuilder sbsignedData = new StringBuilder(2084);
                sbsignedData.Append(signedData);
                StringBuilder sb64SourceData = new StringBuilder(2084);
                sb64SourceData.Append(source);
                // The native call takes the signed data first and the Base64 source second, the
                // reverse of this method's parameter order.
                Int16 ret = Pkcs7VerifyOnLine(sbsignedData, sb64SourceData);
                if (ret == 1)
                {
                    retCode = true;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception returns false with its message in msg, while a native failure
                // returns false and leaves msg unchanged.
                msg = ex.Message;
            }
            return retCode;
        }
    }
}
