/*
 * Encrypts a string into a Base64-encoded CMS enveloped-data message for one certificate holder,
 * using RSA with PKCS #1 v1.5 to protect a random key and Triple DES in CBC mode to encrypt the
 * content. CmsEncrypt records the certificate in the per-thread PubKeyCert field and creates a
 * 24-byte key and an 8-byte IV. It encrypts the key with the certificate's public key and the
 * UTF-8 text with the key and IV, then hands the pieces to EncodeCmsEnvelopedData. That encoder
 * names the recipient by the certificate's subject key identifier, read from PubKeyCert rather
 * than passed in, and places the IV in the content-encryption algorithm parameters.
 */
using System;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Generators;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// RSA/3DES-CMS数据加解密
    /// </summary>
    public static class EncryptionRSA
    {
        /// <summary>
        /// Set by CmsEncrypt and read by CreateRecipientIdentifier; per thread, so each call uses its
        /// own certificate. The certificate is parsed twice per call, once for the key and once for
        /// the identifier.
        /// </summary>
        [ThreadStatic]
        private static string PubKeyCert = string.Empty;
        /// <summary>
        /// RSA/3DES_CMS加密
        /// </summary>
        /// <param name="inputStr">要加密的字符串</param>
        /// <param name="pubkeyCert">加密证书</param>
        /// <returns></returns>
        public static string CmsEncrypt(string inputStr, string pubkeyCert)
        {
            // Every failure below is rethrown as a plain Exception carrying only the prefixed
            // original message. This covers certificate parsing, key size, missing extensions and
            // the 3DES length checks.
            try
            {
                // CreateRecipientIdentifier reads this field, so it has to be set before
                // EncodeCmsEnvelopedData. On threads other than the one that initialised the
                // class, the ThreadStatic field is null until this assignment.
                PubKeyCert = pubkeyCert;
                // These sizes must stay 24 and 8. Get3DesEncrypt rejects any other key or IV
                // length with an ArgumentException.
                byte[] keyBytes = GenerateRandomBytes(24); // 密钥长度24字节 (3DES需要24字节)
                byte[] ivBytes = GenerateRandomBytes(8);    // IV长度8字节 (DES需要8字节)

                // Step 2: 使用公钥加密随机密钥 (RSA)
                byte[] encryptedKey = EncryptKeyWithRSA(keyBytes, pubkeyCert);

                // Step 3: 使用随机密钥和IV加密字符串 (3DES-CBC)
                byte[] encryptedData = EncryptDataWith3DES(inputStr, keyBytes, ivBytes);

                // Step 4: 构建CMS EnvelopedData
                return EncodeCmsEnvelopedData(encryptedKey, ivBytes, encryptedData);
            }
            catch (Exception ex)
            {
                // Unlike the SM variant, this message has no colon between the prefix and the
                // original message.
                throw new Exception(string.Format("RSA加密失败{0}", ex.Message));
            }
        }

        /// <summary>
        /// 生成随机字节数组
        /// </summary>
        /// <param name="length">字节数组长度</param>
        /// <returns></returns>
        private static byte[] GenerateRandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            // A new provider is created and disposed for every call.
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }
        /// <summary>
        /// RSA加密(3DES密钥)
        /// </summary>
        /// <param name="keyBytes"></param>
        /// <param name="pubkeyCert"></param>
        /// <returns></returns>
        private static byte[] EncryptKeyWithRSA(byte[] keyBytes, string pubkeyCert)
        {
            // The certificate is parsed here once, and parsed again later for the recipient
            // identifier.
            var inKey = GetPublickeyFromX509String(pubkeyCert);

            // PKCS #1 v1.5 padding requires the modulus to be at least 11 bytes longer than the
            // data. The output is exactly the modulus length; for example, a 2048-bit key turns
            // the 24-byte key into 256 bytes.
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(true, inKey);

            // 加密随机密钥
            byte[] encryptedKey = engine.ProcessBlock(keyBytes, 0, keyBytes.Length);
            // These raw RSA bytes go into the recipient entry unchanged, through
            // GetRsaCipherObject.
            return encryptedKey;
        }
        /// <summary>
        /// 3DES加密字符串
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="keyBytes"></param>
        /// <param name="ivBytes"></param>
        /// <returns></returns>
        private static byte[] EncryptDataWith3DES(string inputStr, byte[] keyBytes, byte[] ivBytes)
        {
            // An empty string gives zero bytes, which padding turns into one full 8-byte block.
            var inputBytes = Encoding.UTF8.GetBytes(inputStr);
            return Get3DesEncrypt(inputBytes, keyBytes, ivBytes);
        }
        /// <summary>
        /// 编码cms格式数据
        /// </summary>
        /// <param name="encryptedKey">加密后的随机密钥</param>
        /// <param name="ivBytes"></param>
        /// <param name="encryptedData"></param>
        /// <returns></returns>
        private static string EncodeCmsEnvelopedData(byte[] encryptedKey, byte[] ivBytes, byte[] encryptedData)
        {
            //step1: 构建接收者信息
            var reciId = CreateRecipientIdentifier(encryptedKey, ivBytes);
            // The single recipient entry has three parts: the subject-key-identifier recipient id,
            // the rsaEncryption algorithm with NULL parameters, and the encrypted key as an octet
            // string.
            var rcptInfo = new RecipientInfo(new KeyTransRecipientInfo(
                reciId,
                GetKeyEncAlg(),
                GetRsaCipherObject(encryptedKey)
                ));

            // Step 2: 构建3DES算法参数
            AlgorithmIdentifier encAlg = new AlgorithmIdentifier(new DerObjectIdentifier("1.2.840.113549.3.7"), new DerOctetString(ivBytes));

            // Step 3: 构建加密内容
            var encryptedContent = new BerOctetString(encryptedData);

            // Step 4: 构建加密信息
            var encInfo = new EncryptedContentInfo(
                new DerObjectIdentifier("1.2.840.113549.1.7.1")
              , encAlg
              , encryptedContent
            );

            // Step 5: 构建CMS EnvelopedData
            var envelopedData = new EnvelopedData(
                null,
                new DerSet(new Asn1EncodableVector(rcptInfo)),
                encInfo,
                Asn1Set.GetInstance(null)
            );
            // The inner content type is the PKCS #7 data type. This outer wrapper carries the PKCS
            // #7 enveloped-data type before CmsEnvelopedData is built from it.
            var cmsData = new ContentInfo(
                new DerObjectIdentifier("1.2.840.113549.1.7.3"),
                envelopedData
            );

            //step6:构建cms数据
            var cms = new CmsEnvelopedData(cmsData);

            // Step 7: 编码为Base64
            var result = cms.GetEncoded();
            // The whole encoded structure is returned as one Base64 string with no line breaks.
            return Convert.ToBase64String(result);
        }
        /// <summary>
        /// 根据x509证书串构建接收者信息
        /// </summary>
        /// <param name="encryptedKey"></param>
        /// <param name="ivBytes"></param>
        /// <returns></returns>
        private static RecipientIdentifier CreateRecipientIdentifier(byte[] encryptedKey, byte[] ivBytes)
        {
            //获取tbs证书
            var tbsCert = GetTbsCertificateFromX509String(PubKeyCert);
            //获取TBSCertificate中的扩展
            var X509Extensions = tbsCert.Extensions;
            // A certificate without any extensions fails with the same message as one missing only
            // the subject key identifier.
            if (X509Extensions == null) throw new Exception("未找到SubjectKeyIdentifier扩展");

            //获取subjectKeyIdentifier扩展
            var extensionOid = new DerObjectIdentifier("2.5.29.14");
            // The OID selects the subject key identifier extension. A null result is handled on
            // the next line.
            X509Extension extension = X509Extensions.GetExtension(extensionOid);
            if (extension == null) throw new Exception("未找到SubjectKeyIdentifier扩展");

            //获取原始字节数组
            Asn1OctetString value = extension.Value;
            //解码字节数组为asn1结构
            Asn1Object asnObj = Asn1Object.FromByteArray(value.GetOctets());
            //最后解析编码为SubjectKeyIdentifier
            SubjectKeyIdentifier subjectKeyIdentifier = SubjectKeyIdentifier.GetInstance(asnObj);

            // 解析 SubjectKeyIdentifier 指定算法的数字指纹  KeyIdentifier SKI
            DerOctetString skIOctetString = new DerOctetString(subjectKeyIdentifier.GetKeyIdentifier());

            // The recipient is named by key identifier, not by issuer and serial number, so the
            // decrypting side must look up its key by this identifier.
            return new RecipientIdentifier(skIOctetString);
        }
        /// <summary>
        /// 根据x509证书，获取tbs证书
        /// </summary>
        /// <param name="publicKeyCert"></param>
        /// <returns></returns>
        public static TbsCertificateStructure GetTbsCertificateFromX509String(string publicKeyCert)
        {
            // StrToPubCert adds the PEM markers, so callers pass only the Base64 body of the
            // certificate.
            publicKeyCert = StrToPubCert(publicKeyCert);
            var pubCertBytes = Encoding.UTF8.GetBytes(publicKeyCert);
            var cert = new X509CertificateParser().ReadCertificate(pubCertBytes);
            var tbs = cert.GetTbsCertificate();
            // The TBS bytes are re-parsed into a structure so that its Extensions can be read.
            return TbsCertificateStructure.GetInstance(Asn1Object.FromByteArray(tbs));
        }
        /// <summary>
        /// 加密密钥的算法标识
        /// </summary>
        /// <returns></returns>
        private static AlgorithmIdentifier GetKeyEncAlg()
        {
            // This is the PKCS #1 rsaEncryption identifier with explicit NULL parameters.
            return new AlgorithmIdentifier(new DerObjectIdentifier("1.2.840.113549.1.1.1"), DerNull.Instance);
        }

        /// <summary>
        /// 获取加密后的数据byte数组
        /// </summary>
        /// <param name="rsaEncryptedBytes"></param>
        /// <returns></returns>
        public static Asn1OctetString GetRsaCipherObject(byte[] rsaEncryptedBytes)
        {
            // Unlike the SM2 path, the ciphertext is wrapped as is, with no inner ASN.1 structure.
            return new BerOctetString(rsaEncryptedBytes);
        }
        /// <summary>
        /// 获取公钥对象
        /// </summary>
        /// <param name="publicKeyCert"></param>
        /// <returns></returns>
        private static AsymmetricKeyParameter GetPublickeyFromX509String(string publicKeyCert)
        {
            // This returns the certificate's subject public key. EncryptKeyWithRSA then uses it
            // with the PKCS #1 engine.
            publicKeyCert = StrToPubCert(publicKeyCert);
            var pubCertBytes = Encoding.UTF8.GetBytes(publicKeyCert);
            var cert = new X509CertificateParser().ReadCertificate(pubCertBytes);
            return cert.GetPublicKey();
        }
        /// <summary>
        /// 将字符串转换为密钥字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string StrToPubCert(string str)
        {
            string begincer = "-----BEGIN CERTIFICATE-----\n";
            string endcer = "\n-----END CERTIFICATE-----";
            // Example: "MIIB..." becomes "-----BEGIN CERTIFICATE-----\nMIIB...\n-----END
            // CERTIFICATE-----".
            return begincer + str + endcer;
        }

        /// <summary>
        /// 3DES加密方法
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] Get3DesEncrypt(byte[] srcData, byte[] key, byte[] iv)
        {

            // 验证密钥长度
            if (key.Length != 24)
            {
                throw new ArgumentException("3DES密钥必须是24字节长", nameof(key));
            }
            // Triple DES has an 8-byte block, so CBC needs exactly an 8-byte IV.
            if (iv.Length != 8)
            {
                throw new ArgumentException("3DES的初始化向量IV必须是8字节长", nameof(iv));
            }
            // A 24-byte key gives three separate DES keys.
            KeyParameter param = ParameterUtilities.CreateKeyParameter("DESede", key);
            ParametersWithIV paramWithIV = new ParametersWithIV(param, iv);
            IBufferedCipher ds = new PaddedBufferedBlockCipher(new CbcBlockCipher(new DesEdeEngine()), new Pkcs7Padding());
            ds.Init(true, paramWithIV);
            // With PKCS #7 padding, encryption output is the input rounded up to the next 8-byte
            // multiple. For example, 10 bytes need 16, and exactly 16 bytes need 24.
            var encryptedData = new byte[ds.GetOutputSize(srcData.Length)];
            // ProcessBytes writes only complete blocks. outLen marks where DoFinal must continue,
            // so the padded last block is written right after them.
            int outLen = ds.ProcessBytes(srcData, 0, srcData.Length, encryptedData, 0);
            ds.DoFinal(encryptedData, outLen);
            // The buffer is sized by GetOutputSize, so for encryption it holds exactly the
            // ciphertext.
            return encryptedData;
        }
    }
}
