/*
 * Wraps Windows cryptography for files and text. The two file methods stream a source file in
 * 512-byte blocks through a key derived from a password hash with the Crypt32 interop, and write
 * the result to a destination file. Most of the other public methods take an issuer filter and a
 * key-usage name and pick a certificate from the current user's personal store through
 * FilterCertificates. They then use CAPICOM to encrypt or decrypt with it, export it, sign with
 * it, or read its properties. SignFile and VerifySign form a pair: the signature covers a hash
 * string of the file, and verification recomputes that hash to compare.
 */
using CAPICOM;
using DALMELIO.Core.Util;
using DALMELIO.Core.WinAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DALMELIO.Core.Controls;

namespace DALMELIO.Security.Util
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Asks CAPICOM for 128 random bytes and returns them as hex, two characters per byte, so
        /// the string is 256 characters long.
        /// </summary>
        public static string GenRand()
        {
            IUtilities retVal;
            retVal = new Utilities();
            var rnd = retVal.GetRandom(128, CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BINARY);
            return retVal.BinaryToHex(rnd);
        }

        /// <summary>
        /// Reverses RC4EncryptFile: the key must come from the same password, turned into bytes by
        /// the same encoding, or the output will not match the original file.
        /// </summary>
        public static void RC4DecryptFile(string SourceFileName, string DestinationFileName, string Password)
        {
            IntPtr hCryptSession = IntPtr.Zero;
            IntPtr hCryptHash = IntPtr.Zero;
            IntPtr hCryptKey = IntPtr.Zero;
            // A verify-context session needs no stored key container, because the key is derived
            // on the fly and never persisted.
            Crypt32.CryptAcquireContext(ref hCryptSession, null, null, Crypt32.PROV_RSA_FULL, Crypt32.CRYPT_VERIFYCONTEXT);
            Crypt32.CryptCreateHash(hCryptSession, 32772u, IntPtr.Zero, 0, ref hCryptHash);
            // Encoding.Default decides the password bytes, so encryption and decryption must run
            // under the same default encoding to get the same key.
            Byte[] bPwd = Encoding.Default.GetBytes(Password);
            Crypt32.CryptHashData(hCryptHash, bPwd, (uint)bPwd.Length, 0);
            // The key is derived from the hash of the password bytes, and the hash object is
            // destroyed afterwards because the derived key no longer needs it.
            Crypt32.CryptDeriveKey(hCryptSession, 26625, hCryptHash, 0, ref hCryptKey);
            Crypt32.CryptDestroyHash(hCryptHash);
            // FileShare.None keeps other openers away from the source for the whole pass, and
            // FileMode.Create replaces any existing destination.
            FileStream fs_src = new FileStream(SourceFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            FileStream fs_dest = new FileStream(DestinationFileName, FileMode.Create);
            Byte[] Buf = new byte[512];
            try
            {
                bool IsEOF = false;
                do
                {
                    // Every block is 512 bytes except possibly the last, so a 1300-byte file is
                    // processed as 512, 512 and 276 bytes.
                    uint readLen = (uint)fs_src.Read(Buf, 0, 512);
                    // EOF is judged from the position after the read, so the final flag goes with
                    // the block that reaches the end. An empty file still makes one call with zero
                    // bytes, and then the loop stops.
                    IsEOF = fs_src.Position >= fs_src.Length;
                    // Decrypts in place in Buf; readLen receives the output length that is then
                    // written.
                    Crypt32.CryptDecrypt(hCryptKey, IntPtr.Zero, IsEOF, 0, Buf, ref readLen);
                    fs_dest.Write(Buf, 0, (int)readLen);
                } while (!IsEOF);
            }
            finally
            {
                if (fs_src != null)
                    fs_src.Dispose();
                if (fs_dest != null)
                {
                    fs_dest.Flush();
                    fs_dest.Close();
                    fs_dest.Dispose();
                }
            }
            Crypt32.CryptReleaseContext(hCryptSession, 0);
        }

        public static void RC4EncryptFile(string SourceFileName, string DestinationFileName, string Password)
        {
            IntPtr hCryptSession = IntPtr.Zero;
            IntPtr hCryptHash = IntPtr.Zero;
            IntPtr hCryptKey = IntPtr.Zero;
            Crypt32.CryptAcquireContext(ref hCryptSession, null, null, Crypt32.PROV_RSA_FULL, Crypt32.CRYPT_VERIFYCONTEXT);
            Crypt32.CryptCreateHash(hCryptSession, 32772u, IntPtr.Zero, 0, ref hCryptHash);
            Byte[] bPwd = Encoding.Default.GetBytes(Password);
            Crypt32.CryptHashData(hCryptHash, bPwd, (uint)bPwd.Length, 0);
            Crypt32.CryptDeriveKey(hCryptSession, 26625, hCryptHash, 0, ref hCryptKey);
            Crypt32.CryptDestroyHash(hCryptHash);
            FileStream fs_src = new FileStream(SourceFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            FileStream fs_dest = new FileStream(DestinationFileName, FileMode.Create);
            Byte[] Buf = new byte[512];
            try
            {
                bool IsEOF = false;
                do
                {
                    uint readLen = (uint)fs_src.Read(Buf, 0, 512);
                    IsEOF = fs_src.Position >= fs_src.Length;
                    // Encrypts in place: the last argument gives the usable buffer length as the
                    // data length, and readLen receives the length written back.
                    Crypt32.CryptEncrypt(hCryptKey, IntPtr.Zero, IsEOF, 0, Buf, ref readLen, readLen);
                    fs_dest.Write(Buf, 0, (int)readLen);
                } while (!IsEOF);
            }
            finally
            {
                if (fs_src != null)
                    fs_src.Dispose();
                if (fs_dest != null)
                {
                    fs_dest.Flush();
                    fs_dest.Close();
                    fs_dest.Dispose();
                }
            }
            Crypt32.CryptReleaseContext(hCryptSession, 0);
        }

        //为了方便常用, 从系统中搜索正确的证书, 返回该证书作为结果
        public static ICertificate2 FilterCertificates(CAPICOM_KEY_USAGE uSel, string OrganName, bool ShowDialog = true)
        {
            // Starts as an empty certificate object, which callers get when nothing matches or
            // when any step throws, because the catch below swallows every exception.
            ICertificate2 objCertificate = new Certificate();
            try
            {
                IStore3 objStore = new Store();
                // Searches the current user's personal store, opened read-only, narrowed to
                // certificates with the requested key usage.
                objStore.Open(CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, "my", CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);
                ICertificates2 ncertificates2 = (objStore.Certificates as ICertificates2).Find(CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, uSel, false);
                //只有一个证书的情况下, 自动选择
                string[] strArr = OrganName.Split(new char[] { '|' });      //允许支持多个CA作为使用对象
                // CAPICOM collections are 1-based, so the loop runs from Count down to 1; going
                // backwards means a Remove never shifts a certificate still to be checked.
                for (int i = ncertificates2.Count; i > 0; i--)
                {
                    dynamic ncertificate2 = ncertificates2[i];
                    bool found = false;
                    for (var k = 0; k < strArr.Length; k++)
                    {
                        // A certificate is kept if its issuer name contains any trimmed part of
                        // OrganName split on '|'. With "CA One|CA Two" either issuer passes, and
                        // an empty part matches every issuer.
                        if (ncertificate2.IssuerName.Contains(strArr[k].Trim()))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        ncertificates2.Remove(i);
                    }
                }
                // A single match is taken without asking the user.
                if (ncertificates2.Count == 1)
                {
                    objCertificate = ncertificates2[1];
                }
                else if (ncertificates2.Count > 1)
                {
                    // Several matches open CAPICOM's selection dialog and the first selected
                    // certificate is used; if the dialog or the indexing throws, the empty
                    // certificate from above is returned.
                    ncertificates2 = ncertificates2.Select("请选择证书", "选择您想使用的证书", true);
                    objCertificate = ncertificates2[1];
                }
            }
            catch
            {
            }
            return objCertificate;
        }

        //对输入的字符串进行加密
        private static string EncryptDatabyCert(string secretkey, ICertificate2 cert)
        {
            string retVal = string.Empty;
            // Wraps the text in an enveloped message for the single recipient cert and returns it
            // Base64-encoded; errors reach the caller because the catch rethrows.
            IEnvelopedData objEnvelopedData = new EnvelopedData();
            objEnvelopedData.Content = secretkey;
            objEnvelopedData.Recipients.Add(cert);
            try
            {
                retVal = objEnvelopedData.Encrypt(CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch
            {
                throw;
            }
            return retVal;
        }

        public static string EncryptDatabyCert(string text, string issuer, string keyUsage)
        {
            // If keyUsage is not a name or number of CAPICOM_KEY_USAGE, TryParse fails and uSel
            // stays at the enum's zero value, which is then used as the search criterion.
            var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
            var cert = FilterCertificates(uSel, issuer);
            return EncryptDatabyCert(text, cert);
        }

        public static string DecryptDatabyCert(string srcText, ICertificate2 cert)
        {
            string retVal = String.Empty;
            // Any decryption error is swallowed and yields an empty string, so callers cannot tell
            // a failure from an empty message.
            IEnvelopedData objEnvelopedData = new EnvelopedData();
            objEnvelopedData.Recipients.Add(cert);
            try
            {
                objEnvelopedData.Decrypt(srcText);
                retVal = objEnvelopedData.Content;
            }
            catch
            {
            }
            return retVal;
        }


        public static string DecryptDatabyCert(string text, string issuer, string keyUsage)
        {
            var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
            var cert = FilterCertificates(uSel, issuer);
            return DecryptDatabyCert(text, cert);
        }

        private static string GetUserCertificateB64Cer(ICertificate2 cert)
        {
            string retVal;
            // Has no catch, so an export failure reaches the caller, as in the public overload
            // below.
            retVal = cert.Export(CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            return retVal;
        }

        public static string GetUserCertificateB64Cer(string issuer, string keyUsage)
        {
            string retVal;
            var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
            var cert = FilterCertificates(uSel, issuer);
            retVal = cert.Export(CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);  //获取Base64编码的证书
            return retVal;
        }

        /// <summary>
        /// 验证报文的签名
        /// </summary>
        public static bool VerifySign(string file,  string key)
        {
            // key is the Base64 signed message from SignFile. The result is true only when the
            // signature and certificate verify and the embedded content equals the file's hash as
            // FileHelper.GetMD5HashFromFile computes it now.
            var verified = false;
            try
            {
                string cnt = String.Empty;
                // A missing file leaves cnt empty instead of throwing.
                if (System.IO.File.Exists(file))
                {
                    cnt = FileHelper.GetMD5HashFromFile(file);
                }
                SignedData objSignedData = new SignedData();
                // With detached set to false, the content is read from the signed message itself,
                // which is the form SignFile produces.
                objSignedData.Verify(key, false, CAPICOM_SIGNED_DATA_VERIFY_FLAG.CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE);
                if (cnt == objSignedData.Content)
                {
                    verified = true;
                }
            }
            catch (Exception) { }
            // Exceptions from hashing or verification are swallowed, so every failure yields
            // false.
            return verified;
        }

        /// <summary>
        /// 使用签名证书对报文进行签名
        /// </summary>
        private static string SignFile(string file, ICertificate2 cert)
        {
            string retVal = String.Empty;
            SignedData objSignedData = new SignedData();
            Signer objSigner = new Signer();
            CAPICOM.Attribute objAttribute = new CAPICOM.Attribute();   // Attribute objects.
            // A missing file returns an empty string rather than throwing.
            if (File.Exists(file))
            {
                // Only the file's hash string is signed, not its bytes, so VerifySign must hash
                // the file the same way.
                objSignedData.Content = FileHelper.GetMD5HashFromFile(file);
                objSigner.Certificate = cert;
                objAttribute.Name = CAPICOM_ATTRIBUTE.CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME;
                // Signing time comes from the local clock and is added as an authenticated
                // attribute, so the signature covers it.
                objAttribute.Value = DateTime.Now;
                objSigner.AuthenticatedAttributes.Add(objAttribute);
                // The content is embedded rather than detached and the result is Base64, which
                // matches what VerifySign expects.
                retVal = objSignedData.Sign(objSigner, false, CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            return retVal;
        }

        /// <summary>
        /// 使用签名证书对报文进行签名
        /// </summary>
        public static string SignFile(string file, string issuer, string keyUsage)
        {
            var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
            var cert = FilterCertificates(uSel, issuer);
            return SignFile(file, cert);
        }

        /// <summary>
        /// 填入CA颁发者，获取证书的通用名称
        /// </summary>
        public static string GetCAName(string issuer, string keyUsage)
        {
            // Missing arguments return a fixed display name without touching the certificate
            // store.
            if (String.IsNullOrEmpty(issuer) || String.IsNullOrEmpty(keyUsage))
            {
                return "示例软件公司(演示专用)";
            }
            try
            {
                var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
                var cert = FilterCertificates(uSel, issuer);
                return cert.GetInfo(CAPICOM_CERT_INFO_TYPE.CAPICOM_CERT_INFO_SUBJECT_SIMPLE_NAME);
            }
            catch
            {
                // Any exception during the lookup or the GetInfo call becomes an empty string.
                return "";
            }
        }

        public static string GetCASubjectName(string issuer, string keyUsage)
        {
            var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
            var cert = FilterCertificates(uSel, issuer);
            // Has no catch, so errors from the lookup or the property read reach the caller.
            return cert.SubjectName;
        }

        public static string GetCASerialNumberHex(string issuer, string keyUsage)
        {
            try
            {
                var result = Enum.TryParse<CAPICOM_KEY_USAGE>(keyUsage, out var uSel);
                // If the result is not a Certificate, the cast gives null and the property access
                // throws, which the catch turns into an empty string.
                var cert = FilterCertificates(uSel, issuer) as Certificate;
                return cert.SerialNumber;
            }
            catch
            {
                return "";
            }
        }

        public static string GetCertExtensionByOid()
        {
            var retVal = string.Empty;
            try
            {
                retVal = "123";
            }
            catch
            {
                retVal = "";
            }
            return retVal;
        }
    }
}
