/*
 * Encrypts a string into a Base64-encoded CMS enveloped-data message for one recipient, given as
 * an X.509 certificate, using SM2 to protect a random key and SM4-CBC to encrypt the content.
 * CmsEncrypt stores the certificate text in the per-thread PubKeyCert field and draws a fresh
 * 16-byte key and 16-byte IV. EncryptKeyWithSM2 encrypts the key, and the UTF-8 bytes of the text
 * are encrypted with SM4. EncodeCmsEnvelopedData then assembles the message. It reads the
 * recipient's subject key identifier from PubKeyCert, so that field must be set earlier on the
 * same thread. It also re-encodes the SM2 ciphertext as an ASN.1 sequence, using the curve carried
 * in parametersWithRandom.
 */
using System;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// SM2/SM4-CMS数据加密
    /// </summary>
    public static partial class EncryptionGM
    {
        /// <summary>
        /// Per-thread static field, so each call uses its own certificate for the recipient
        /// identifier.
        /// </summary>
        [ThreadStatic]
        private static string PubKeyCert = string.Empty;
        /// <summary>
        /// SM2/SM4_CMS加密
        /// </summary>
        /// <param name="inputStr">要加密的字符串</param>
        /// <param name="pubkeyCert">加密证书</param>
        /// <returns></returns>
        public static string CmsEncrypt(string inputStr, string pubkeyCert)
        {
            // Any failure in the steps below is rethrown as a plain Exception. This includes a bad
            // certificate, a missing subject key identifier and a malformed SM2 ciphertext. Its
            // message is the prefix followed by the original message, and the original exception
            // is not attached as the inner exception.
            try
            {
                // This must be assigned before EncodeCmsEnvelopedData runs, because
                // CreateRecipientIdentifier reads this field rather than a parameter. Being
                // ThreadStatic, the field's initializer applies only on the thread that
                // initialises the class. On other threads it stays null until this line sets it.
                PubKeyCert = pubkeyCert;
                // A new key and IV are made on every call, so encrypting the same text twice gives
                // different output. The IV is not sent on its own. It travels as the parameter of
                // the content-encryption algorithm identifier.
                byte[] keyBytes = GenerateRandomBytes(16); // SM4密钥长度16字节
                byte[] ivBytes = GenerateRandomBytes(16);  // SM4的IV长度16字节

                // 使用公钥加密随机密钥 (SM2)
                ParametersWithRandom parametersWithRandom;
                // The out parameter must be kept. GetSm2CipherObject casts its Parameters to
                // ECKeyParameters to find the curve, then splits encryptedKey as a 65-byte point,
                // a 32-byte hash and the remaining ciphertext.
                byte[] encryptedKey = EncryptKeyWithSM2(keyBytes, pubkeyCert, out parametersWithRandom);

                // 使用随机密钥和IV加密字符串 (SM4-CBC)
                byte[] encryptedData = EncryptDataWithSM4(inputStr, keyBytes, ivBytes);

                // 构建CMS EnvelopedData
                return EncodeCmsEnvelopedData(encryptedKey, ivBytes, encryptedData, parametersWithRandom);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SM加密失败:{0}", ex.Message));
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
            // A provider is created and disposed for each call, and it fills the whole array in
            // one step.
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// SM4加密字符串
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="keyBytes"></param>
        /// <param name="ivBytes"></param>
        /// <returns></returns>
        private static byte[] EncryptDataWithSM4(string inputStr, byte[] keyBytes, byte[] ivBytes)
        {
            // An empty string gives zero input bytes, which the padded SM4 cipher still turns into
            // one full 16-byte block.
            var inputBytes = Encoding.UTF8.GetBytes(inputStr);
            return GetSm4Encrypt(inputBytes, keyBytes, ivBytes);
        }

        /// <summary>
        /// 编码cms格式数据
        /// </summary>
        /// <param name="encryptedKey">加密后的随机密钥</param>
        /// <param name="ivBytes"></param>
        /// <param name="encryptedData"></param>
        /// <param name="parametersWithRandom"></param>
        /// <returns></returns>
        private static string EncodeCmsEnvelopedData(byte[] encryptedKey, byte[] ivBytes, byte[] encryptedData, ParametersWithRandom parametersWithRandom)
        {
            //step1: 构建接收者信息
            var reciId = CreateRecipientIdentifier(encryptedKey, ivBytes);
            // The single recipient entry has three parts: the subject-key-identifier recipient id,
            // the key-encryption algorithm with NULL parameters, and the SM2 ciphertext as an
            // ASN.1 sequence rather than raw bytes.
            var rcptInfo = new RecipientInfo(new KeyTransRecipientInfo(
                reciId,
                GetKeyEncAlg(),
                GetSm2CipherObject(encryptedKey, parametersWithRandom)
                ));

            // Step 2: 构建SM4算法参数
            AlgorithmIdentifier encAlg = new AlgorithmIdentifier(new DerObjectIdentifier("1.2.156.10197.1.104.2"), new DerOctetString(ivBytes));

            // Step 3: 构建加密内容
            var encryptedContent = new BerOctetString(encryptedData);

            // Step 4: 构建加密信息
            var encInfo = new EncryptedContentInfo(
                new DerObjectIdentifier("1.2.156.10197.6.1.4.2.1")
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
            // The enveloped data is wrapped in a ContentInfo whose type OID differs from the inner
            // content type used in EncryptedContentInfo above. CmsEnvelopedData is then built from
            // this wrapper before encoding.
            var cmsData = new ContentInfo(
                new DerObjectIdentifier("1.2.156.10197.6.1.4.2.3"),
                envelopedData
            );

            //step6:构建cms数据
            var cms = new CmsEnvelopedData(cmsData);

            // Step 7: 编码为Base64
            var result = cms.GetEncoded();
            // The whole encoded CMS structure is returned as one Base64 string with no line
            // breaks.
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
            // A certificate with no extensions at all fails with the same message as one that
            // lacks only the subject key identifier.
            if (X509Extensions == null) throw new Exception("未找到SubjectKeyIdentifier扩展");

            //获取subjectKeyIdentifier扩展
            var extensionOid = new DerObjectIdentifier("2.5.29.14");
            // The OID looks up the subject key identifier extension. A null result means the
            // certificate does not carry one.
            X509Extension extension = X509Extensions.GetExtension(extensionOid);
            if (extension == null) throw new Exception("未找到SubjectKeyIdentifier扩展");

            //获取原始字节数组
            Asn1OctetString value = extension.Value;
            //解码字节数组为asn1结构
            Asn1Object asnObj = Asn1Object.FromByteArray(value.GetOctets());
            //解析编码为SubjectKeyIdentifier
            SubjectKeyIdentifier subjectKeyIdentifier = SubjectKeyIdentifier.GetInstance(asnObj);

            // The extension value is an OCTET STRING whose bytes are themselves the DER of the key
            // identifier. That is why it is decoded once more before the identifier bytes are
            // taken out and re-wrapped here.
            DerOctetString skIOctetString = new DerOctetString(subjectKeyIdentifier.GetKeyIdentifier());

            // This choice of RecipientIdentifier names the recipient by subject key identifier
            // rather than by issuer and serial number. A decrypting party must therefore match on
            // that identifier.
            return new RecipientIdentifier(skIOctetString);
        }

        /// <summary>
        /// 根据x509证书，获取tbs证书
        /// </summary>
        /// <param name="publicKeyCert"></param>
        /// <returns></returns>
        public static TbsCertificateStructure GetTbsCertificateFromX509String(string publicKeyCert)
        {
            // The argument must be the Base64 body of the certificate without PEM header lines,
            // since StrToPubCert adds them.
            publicKeyCert = StrToPubCert(publicKeyCert);
            var pubCertBytes = Encoding.UTF8.GetBytes(publicKeyCert);
            var cert = new X509CertificateParser().ReadCertificate(pubCertBytes);
            var tbs = cert.GetTbsCertificate();
            // The TBS bytes are parsed again into a structure so that CreateRecipientIdentifier
            // can reach its Extensions.
            return TbsCertificateStructure.GetInstance(Asn1Object.FromByteArray(tbs));
        }

        /// <summary>
        /// 加密密钥的算法标识
        /// </summary>
        /// <returns></returns>
        private static AlgorithmIdentifier GetKeyEncAlg()
        {
            // The key-encryption algorithm carries an explicit DER NULL as its parameters.
            return new AlgorithmIdentifier(new DerObjectIdentifier("1.2.156.10197.1.301.3"), DerNull.Instance);
        }

        /// <summary>
        /// 将SM2密文(C1C3C2)编码为ASN.1结构
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="parametersWithRandom"></param>
        /// <returns></returns>
        public static Asn1OctetString GetSm2CipherObject(byte[] bytes, ParametersWithRandom parametersWithRandom)
        {
            // If the parameters are not EC key parameters, this cast throws InvalidCastException,
            // which CmsEncrypt wraps.
            var keyParameters = (ECKeyParameters)parametersWithRandom.Parameters;
            ECDomainParameters domainParameters = keyParameters.Parameters;

            // C1: 椭圆曲线点
            byte[] c1 = new byte[65];
            // Example: a 16-byte key gives 113 bytes in total. Bytes 0–64 are the point, 65–96 the
            // hash, and 97–112 the 16-byte ciphertext.
            Array.Copy(bytes, 0, c1, 0, c1.Length);
            // C3: 杂凑值
            byte[] c3 = new byte[32];
            Array.Copy(bytes, c1.Length, c3, 0, c3.Length);
            // C2: 密文
            byte[] c2 = new byte[bytes.Length - 32 - 65];
            // Input shorter than 97 bytes gives a negative array length and throws before any
            // decoding.
            Array.Copy(bytes, c1.Length + c3.Length, c2, 0, c2.Length);

            // DecodePoint accepts only an encoding valid for this curve. Normalize converts the
            // point to affine form so that x and y are plain coordinates.
            ECPoint point = domainParameters.Curve.DecodePoint(c1);
            BigInteger x = point.Normalize().AffineXCoord.ToBigInteger();
            BigInteger y = point.Normalize().AffineYCoord.ToBigInteger();

            var vector = new Asn1EncodableVector();
            vector.Add(new DerInteger(x));
            vector.Add(new DerInteger(y));
            vector.Add(new DerOctetString(c3));
            vector.Add(new DerOctetString(c2));
            // The order is fixed: x, y, hash, then ciphertext.
            var sequence = new DerSequence(vector);

            // The sequence is decoded and re-encoded, then wrapped in a BER octet string that
            // becomes the encryptedKey field of the recipient entry.
            Asn1Object asnObj = Asn1Object.FromByteArray(sequence.GetEncoded());
            return new BerOctetString(asnObj.GetEncoded());
        }

        /// <summary>
        /// 获取公钥对象
        /// </summary>
        /// <param name="publicKeyCert"></param>
        /// <returns></returns>
        private static AsymmetricKeyParameter GetPublickeyFromX509String(string publicKeyCert)
        {
            // This reads the same wrapped certificate text as GetTbsCertificateFromX509String but
            // returns its subject public key.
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
            // CERTIFICATE-----". Input that already has these markers would get them twice.
            return begincer + str + endcer;
        }

        /// <summary>
        /// SM4加密方法
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] GetSm4Encrypt(byte[] srcData, byte[] key, byte[] iv)
        {
            KeyParameter param = ParameterUtilities.CreateKeyParameter("SM4", key);
            ParametersWithIV paramWithIV = new ParametersWithIV(param, iv);
            // With no padding given, PaddedBufferedBlockCipher uses PKCS #7 padding, so the output
            // is the input rounded up to the next 16-byte multiple. For example, 20 bytes become
            // 32, and exactly 16 bytes also become 32.
            BufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()));
            cipher.Init(true, paramWithIV);
            // The single-argument DoFinal processes all input and returns the complete ciphertext
            // in one array.
            return cipher.DoFinal(srcData);
        }
    }
}
