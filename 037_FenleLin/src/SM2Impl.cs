/*
 * Validates arguments and forwards SM2 operations to the native SM2 wrapper through
 * IAsymKeyOperateUtil, and offers guarded SM3 helpers in HashUtil. Raw public keys must be 64
 * bytes, private keys 32, hashes 32 and signatures 64; a size mismatch throws instead of returning
 * false. The certificate variants parse X.509 data, require an ECC key algorithm and drop the
 * first byte of the certificate key to get the 64 bytes the wrapper expects. Verification reduces
 * the native code to a bool, with 0 meaning valid.
 */
using System;

namespace FenleLin
{
    public class SM2Impl : IAsymKeyOperateUtil
    {
        /// <summary>
        /// Arguments are checked in the order key, hash, signature, so the first bad one decides
        /// the exception message. False is returned only when all sizes pass and the native check
        /// fails.
        /// </summary>
        public bool publicKeyVerifySignature(byte[] publicKey, byte[] hashValue, byte[] signature)
        {
            if (publicKey == null || publicKey.Length != 64)
            {
                throw new Exception("sm2 public key is null or size error.");
            }
            if (hashValue == null || hashValue.Length != 32)
            {
                throw new Exception("sm3 hash is null or size error.");
            }
            if (signature == null || signature.Length != 64)
            {
                throw new Exception("sm2 signature is null or size error.");
            }

            int rv = SM2.verify(publicKey, hashValue, signature);
            if (rv != 0)
            {
                return false;
            }

            return true;
        }

        public bool certVerifySignature(byte[] certData, byte[] hashValue, byte[] signature)
        {
            if (certData == null || certData.Length == 0)
            {
                throw new Exception("sm2 cert is null or size error.");
            }

            // Any parse failure is swallowed, so cert stays null and the single check below
            // reports it as a parse error.
            System.Security.Cryptography.X509Certificates.X509Certificate cert = null;
            try
            {
                cert = new System.Security.Cryptography.X509Certificates.X509Certificate(certData);
            }
            catch (System.Exception e)
            {

            }
            // keyAlg is read only for a non-null cert, and the || short-circuit keeps it from
            // being dereferenced when null. It passes when it is literally "ECC" or is an OID
            // whose friendly name is "ECC".
            System.String keyAlg = cert == null ? null : cert.GetKeyAlgorithm();
            if (cert == null || (!keyAlg.Equals("ECC") && !new System.Security.Cryptography.Oid(keyAlg).FriendlyName.Equals("ECC")))
            {
                throw new Exception("sm2 cert parse error.");
            }

            if (cert.GetPublicKey() == null || cert.GetPublicKey().Length == 0)
            {
                throw new Exception("sm2 cert public key parse error.");
            }

            byte[] x509PublicKey = cert.GetPublicKey();

            // An uncompressed EC point is a prefix byte followed by X and Y. Copying bytes 1 to 64
            // drops the prefix, so a 65-byte key yields the 64 bytes SM2.verify takes; a key
            // shorter than 65 bytes makes Array.Copy throw ArgumentException.
            byte[] publicKey = new byte[64];
            System.Array.Copy(x509PublicKey, 1, publicKey, 0, publicKey.Length);

            // Hash and signature are checked only after the certificate, so a bad certificate is
            // reported first.
            if (hashValue == null || hashValue.Length != 32)
            {
                throw new Exception("sm3 hash is null or size error.");
            }
            if (signature == null || signature.Length != 64)
            {
                throw new Exception("sm2 signature is null or size error.");
            }

            int rv = SM2.verify(publicKey, hashValue, signature);
            if (rv != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Encrypts to the certificate's key using the same parse, algorithm check and prefix drop
        /// as certVerifySignature. data is checked after the certificate, and the output is 96
        /// bytes longer than data.
        /// </summary>
        public byte[] certEncrypt(byte[] certData, byte[] data)
        {
            if (certData == null || certData.Length == 0)
            {
                throw new Exception("sm2 cert is null or size error.");
            }

            System.Security.Cryptography.X509Certificates.X509Certificate cert = null;
            try
            {
                cert = new System.Security.Cryptography.X509Certificates.X509Certificate(certData);
            }
            catch (System.Exception e)
            {

            }
            if (cert == null || (!cert.GetKeyAlgorithm().Equals("ECC") &&
                                 !new System.Security.Cryptography.Oid(cert.GetKeyAlgorithm()).FriendlyName.Equals("ECC")))
            {
                throw new Exception("sm2 cert parse error.");
            }

            if (cert.GetPublicKey() == null || cert.GetPublicKey().Length == 0)
            {
                throw new Exception("sm2 cert public key parse error.");
            }

            byte[] x509PublicKey = cert.GetPublicKey();

            byte[] publicKey = new byte[64];
            System.Array.Copy(x509PublicKey, 1, publicKey, 0, publicKey.Length);

            if (data == null || data.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }

            return SM2.encrypt(publicKey, data);

        }

        public byte[] publicKeyEncrypt(byte[] publicKey, byte[] data)
        {
            if (publicKey == null || publicKey.Length != 64)
            {
                throw new Exception("sm2 public key is null or size error.");
            }

            if (data == null || data.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }

            return SM2.encrypt(publicKey, data);
        }

        public byte[] privateKeyDecrypt(byte[] privateKey, byte[] cipherData)
        {
            if (privateKey == null || privateKey.Length != 32)
            {
                throw new Exception("sm2 private key is null or size error.");
            }

            // This check accepts exactly 96 bytes, but SM2.decrypt needs more than 96, so a
            // 96-byte ciphertext passes here and then throws inside SM2.decrypt once the key is
            // loaded.
            if (cipherData == null || cipherData.Length < 96)
            {
                throw new Exception("sm2 cipher data is null or size error.");
            }
            return SM2.decrypt(privateKey, cipherData);
        }
    }

    /// <summary>
    /// Empty input throws here, even though SM3.sm3Digest itself rejects only null.
    /// </summary>
    public class HashUtil
    {

        public static byte[] dataPreProcessSM3(byte[] publicKey, byte[] sourceData) 
        {
            if (publicKey == null || publicKey.Length != 64)
            {
                throw new Exception("public key is null or size error.");
            }
            if (sourceData == null || sourceData.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }

            return SM2.dataPreProcessSM3(publicKey, sourceData);
        }

       public static byte[] dataPreProcessSM3(byte[] publicKey, byte[] sourceData, byte[] id) 
       {
           if (publicKey == null || publicKey.Length != 64)
           {
               throw new Exception("public key is null or size error.");
           }
            if (sourceData == null || sourceData.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }
            if (id == null || id.Length == 0)
            {
                throw new Exception("id is null or size error.");
            }

           return SM2.dataPreProcessSM3(publicKey, sourceData, id);
       }

        public static byte[] sm3Data(byte[] sourceData)
        {
            if (sourceData == null || sourceData.Length == 0)
            {
                throw new Exception("data is null or size error.");
            }

            return SM3.sm3Digest(sourceData);
        }
    }
}
