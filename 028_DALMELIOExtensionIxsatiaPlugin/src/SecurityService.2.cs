/*
 * Keeps per-session credentials (UUID, token, user id, encryption public key, algorithm type) and
 * calls a remote signing and decryption service at the shared static URL. It also verifies SM2
 * signatures and encrypts with the SM2 public key locally. The properties and URL must be set
 * before any request method runs, because every request body and token comes from them.
 * EncryptFile chains RC4 file encryption with EncryptByCert to wrap the random secret.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using FenleLin;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using DALMELIO.Util;

namespace DALMELIO.Extension.Ixsatia.Plugin {
    public partial class SecurityService {

        public string _UUID {
            get;
            set;
        }

        public string _Token {
            get;
            set;
        }

        public string _UserId {
            get;
            set;
        }

        public string _EncryptPubKey {
            get;
            set;
        }

        public string _CertAlgorithmType {
            get;
            set;
        }

        /// <summary>
        /// Static, so every instance shares it; each endpoint path is appended to it.
        /// </summary>
        public static string URL;

        /// <summary>
        /// Turns the hex MD5 into bytes, then Base64, and asks the service to sign that digest.
        /// </summary>
        public string SignMD5(string md5) {
            byte[] hash = SecurityHelper.HexToBytes(md5);
            string md5base64String = Convert.ToBase64String(hash);

            // The Base64 digest goes both inside the JSON body and as a separate argument, along
            // with the token.
            dynamic ret = HtmlRequstHelper.HtmlRequestForSignOnlyDynamic(URL + "/app/trade/uploadDigestAndGetSignResult", "{\"uuid\":\"" + _UUID + "\",\"userId\":\"" + _UserId + "\",\"fileDigest\":\"" + md5base64String + "\",\"status\":\"" + 1 + "\"}", md5base64String, _Token, "1");
            // A nonzero code or missing data gives an empty string instead of an exception.
            if (ret.code != 0 || ret.data == null) {
                return string.Empty;
            } else {
                return ret.data.signDigest;
            }
        }

        public string SignFile(string file) {
            // Same request as SignMD5, but the digest is computed from the file and the response
            // is read without a code check.
            string fileMD5HashString = Convert.ToBase64String(SecurityHelper.MD5FileHashBytes(file));

            dynamic ret = HtmlRequstHelper.HtmlRequestForSignOnlyDynamic(URL + "/app/trade/uploadDigestAndGetSignResult", "{\"uuid\":\"" + _UUID + "\",\"userId\":\"" + _UserId + "\",\"fileDigest\":\"" + fileMD5HashString + "\",\"status\":\"" + 1 + "\"}", fileMD5HashString, _Token, "1");

            return ret.data.signDigest;
        }

        public bool VerifySignFile(string file, string sign, string pkey) {
            bool blnResult = true;
            try {
                IAsymKeyOperateUtil asymKeyOperateUtil = new SM2Impl();
                // The same Base64 public key feeds both the SM3 preprocessing of the file MD5 and
                // the verification.
                byte[] byteDataMD5 = HashUtil.dataPreProcessSM3(Convert.FromBase64String(pkey), SecurityHelper.MD5FileHashBytes(file));
                blnResult = asymKeyOperateUtil.publicKeyVerifySignature(Convert.FromBase64String(pkey), byteDataMD5, Convert.FromBase64String(sign));
            } catch (Exception ex) {
                throw new Exception("验证失败" + ex.Message);
            }

            return blnResult;
        }

        public string EncryptByCert(string text) {
            // Only algorithm type "1" (SM2) is handled; any other value throws.
            if (_CertAlgorithmType == "1") {
                IAsymKeyOperateUtil asymKeyOperateUtil = new SM2Impl();
                byte[] byteED = asymKeyOperateUtil.publicKeyEncrypt(Convert.FromBase64String(_EncryptPubKey), Encoding.UTF8.GetBytes(text));
                string returnText = Convert.ToBase64String(byteED);
                return returnText;
            } else {
                throw new NotSupportedException("未实现的加密类型");
            }
        }

        public string DecryptByCert(string source, string text, string encSN, string encPublicKey) {
            string eps = "[";
            eps += "{";
            eps += "\"encryptedSecret\":\"" + text + "\",";
            eps += "\"certSerialNum\":\"" + encSN + "\",";
            eps += "\"cert\":\"" + encPublicKey + "\",";
            eps += "\"filehash\":\"" + SecurityHelper.MD5FileHash(source) + "\"";
            eps += "},";
            // Removes the comma after the single object so the array closes cleanly.
            eps = eps.TrimEnd(',');
            eps += "]";
            string envelope = HtmlRequstHelper.PostUrl(URL + "/app/trade/uploadEncryptedInfo", "{\"uuid\":\"" + _UUID + "\",\"userId\":\"" + _UserId + "\",\"status\":\"" + 1 + "\",\"envelopeInfos\":" + eps + "}", _Token);

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(envelope);

            List<string> hasheds = new List<string> { text };
            // The encrypted secret is passed as the only entry; the service's response string is
            // returned unchanged.
            string retSecretKey = HtmlRequstHelper.HtmlRequestForDecodeDynamic(URL + "/app/trade/getUserDecryptSecret", "{\"uuid\":\"" + _UUID + "\",\"userId\":\"" + _UserId + "\"}", hasheds, _Token, "1");

            return retSecretKey;
        }

        public string EncryptFile(string source, string dest) {
            string secret = SecurityHelper.GetRandom(128);

            // The destination file is written before the secret is wrapped, so an unsupported
            // algorithm type still leaves it in place.
            SecurityHelper.RC4EncryptFile(source, dest, secret);
            // The returned SM2 envelope is the only copy of the RC4 secret.
            string envelope = EncryptByCert(secret);

            return envelope;
        }
    }
}
