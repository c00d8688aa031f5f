/*
 * Holds one signed request to the service and builds its authorization header and signature.
 * Callers fill serviceIni, the two codes, nonce, timestamp, authorization and businessData, and
 * call getSignature last, because the signature covers all of them. The signed text is a
 * comma-joined list of name=value pairs, plus an optional businessData pair and a salt taken from
 * the timestamp and nonce, hashed with HMAC-SM3 under the configured signatureSecret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public class PostParam
    {
        public ServiceIni serviceIni;
        public string serviceCode { get; set; }
        public string featureCode { get; set; }
        public string nonce { get; set; }
        public string authorization { get; set; }
        public string timestamp { get; set; }
        public string signature { get; set; }
        public string businessData { get; set; }

        /// <summary>
        /// Resets the per-request fields but keeps serviceIni, so the object can be refilled for a
        /// second request.
        /// </summary>
        public void clearData()
        {
            serviceCode = string.Empty;
            featureCode = string.Empty;
            nonce = string.Empty;
            authorization = string.Empty;
            timestamp = string.Empty;
            signature = string.Empty;
            businessData = string.Empty;
        }

        /// <summary>
        /// Builds a one-pair JSON object; for example ("tid", "ab12") gives {"tid":"ab12"}. An
        /// empty or null key or value gives an empty string, and the value is inserted without
        /// escaping.
        /// </summary>
        public string getBusinessData(string Akey, string AValue)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(Akey) && !string.IsNullOrEmpty(AValue))
            {
                result = "{\"" + Akey + "\":\"" + AValue + "\"}";
            }
            return result;
        }

        /// <summary>
        /// HTTP Basic credentials: "Basic " followed by the Base64 of the UTF-8 text "id:secret".
        /// For example, id "a" and secret "b" give "Basic YTpi".
        /// </summary>
        public string getAuthorization(string AClientId, string AClientSecret)
        {
            string UserIDAndPSW = AClientId + ":" + AClientSecret;
            byte[] bytes = Encoding.UTF8.GetBytes(UserIDAndPSW);
            string str2 = Convert.ToBase64String(bytes);
            return ("Basic " + Convert.ToBase64String(bytes));
        }

        /// <summary>
        /// The entries are joined by commas in this fixed order. An empty businessData adds no
        /// entry at all rather than an empty one, and Version comes from serviceIni, which must be
        /// set.
        /// </summary>
        private string getSignatureListStr()
        {
            string stringSignatureValue = string.Empty;
            List<string> inputList = new List<string>
            {
                "Authorization=" + authorization,
                "FeatureCode=" + featureCode,
                "Nonce=" + nonce,
                "ServiceCode=" + serviceCode,
                "Timestamp=" + timestamp,
                "Version=" + serviceIni.version
            };
            if (!string.IsNullOrEmpty(businessData))
            {
                inputList.Add("businessData=" + businessData);
            }
            stringSignatureValue = string.Join(",", inputList);
            return stringSignatureValue;
        }

        /// <summary>
        /// HMAC with SM3 from BouncyCastle over the UTF-8 key and message. SM3's 32-byte output
        /// becomes 64 upper-case hex characters, which callers lower-case.
        /// </summary>
        public string HMAC_SM3(string key, string msg)
        {
            byte[] data = Encoding.UTF8.GetBytes(msg);
            byte[] keyData = Encoding.UTF8.GetBytes(key);
            var digest = new SM3Digest();
            HMac mac = new HMac(digest);
            mac.Init(new KeyParameter(keyData));
            mac.BlockUpdate(data, 0, data.Length);
            var resultByte = new byte[mac.GetMacSize()];
            mac.DoFinal(resultByte, 0);
            return string.Concat(resultByte.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// For example, timestamp "1234567890" and nonce "ab12cd…" give "123ab1". If either value
        /// is empty the salt is empty, and a value shorter than three characters makes Substring
        /// throw.
        /// </summary>
        private string getSalt()
        {
            string salt = string.Empty;
            if (!string.IsNullOrEmpty(timestamp) && !string.IsNullOrEmpty(nonce))
            {
                salt = timestamp.Substring(0, 3) + nonce.Substring(0, 3);
            }
            return salt;
        }

        public string getSignature()
        {
            string stringSignatureValue = getSignatureListStr();

            string Salt = getSalt();

            // The salt is appended directly after the last list entry, with no separator.
            stringSignatureValue = stringSignatureValue + Salt;

            string signTmp = HMAC_SM3(serviceIni.signatureSecret, stringSignatureValue);

            return signTmp;
        }

    }
}
