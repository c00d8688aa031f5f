// Stand-in for the BFCrypt COM component (BFCrypt.BFFileCrypt, CLSID D04E234F-65F7-4EE1-A66F-6690493F198E),
// the CA-lock driver 014 calls. The "lock" is a software RSA key pair kept in a key container of the
// current user: signatures are RSA/SHA-256 over the file, a file is encrypted with a fresh AES key that
// goes into the envelope encrypted with the key pair. On Windows, `regasm /codebase Interop.BFCrypt.dll`
// registers the class under that CLSID so 014's CreateInstance finds it.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace BFCrypt
{
    [ComVisible(true)]
    [Guid("6A1C3F52-3C43-4D1B-9F0E-2B7D8C1E4A10")]
    public interface BFFileCrypt
    {
        int GetCAType();
        int GetCertType();
        int GetCACount();
        string GetSerialNumber();
        string GetSerialNumber2();
        string GetCertName();
        string GetCertConext();
        void SignFile(string file, out string pbszCert, out string pbszSign);
        int VerifyFile(string file, string cert, string sign);
        void EncryptFile(string source, string dest, out string envelope);
        string DecryptSK(int caType, string envelope);
        int DecryptFile2(int caType, int certType, string source, string sessionKey, string dest);
    }

    [ComVisible(true)]
    [Guid("D04E234F-65F7-4EE1-A66F-6690493F198E")]
    [ProgId("BFCrypt.BFFileCrypt")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BFFileCryptClass : BFFileCrypt
    {
        const string Container = "BFCrypt.BFFileCrypt";

        static RSACryptoServiceProvider Key()
        {
            return new RSACryptoServiceProvider(2048, new CspParameters { KeyContainerName = Container }) { PersistKeyInCsp = true };
        }

        /// <summary>2 = 颐信新CA锁 (the software lock is always inserted).</summary>
        public int GetCAType() { return 2; }

        /// <summary>1 = enterprise certificate.</summary>
        public int GetCertType() { return 1; }

        public int GetCACount() { return 1; }

        public string GetSerialNumber()
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Convert.FromBase64String(GetCertConext())).Take(10).Select(b => b.ToString("X2")));
        }

        public string GetSerialNumber2() { return GetSerialNumber(); }

        public string GetCertName() { return Environment.UserName + "(" + GetSerialNumber() + ")"; }

        /// <summary>The public key blob, Base64.</summary>
        public string GetCertConext()
        {
            using (var rsa = Key()) return Convert.ToBase64String(rsa.ExportCspBlob(false));
        }

        public void SignFile(string file, out string pbszCert, out string pbszSign)
        {
            pbszCert = GetCertConext();
            using (var rsa = Key())
                pbszSign = Convert.ToBase64String(rsa.SignData(File.ReadAllBytes(file), CryptoConfig.MapNameToOID("SHA256")));
        }

        /// <summary>1 when sign is this file's signature under cert (the lock's own key when cert is empty), else 0.</summary>
        public int VerifyFile(string file, string cert, string sign)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(Convert.FromBase64String(string.IsNullOrEmpty(cert) ? GetCertConext() : cert));
                    return rsa.VerifyData(File.ReadAllBytes(file), CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(sign)) ? 1 : 0;
                }
            }
            catch (FormatException) { return 0; }
            catch (CryptographicException) { return 0; }
        }

        public void EncryptFile(string source, string dest, out string envelope)
        {
            using (var aes = Aes.Create())
            {
                var data = File.ReadAllBytes(source);
                File.WriteAllBytes(dest, aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
                using (var rsa = Key())
                    envelope = Convert.ToBase64String(rsa.Encrypt(aes.Key.Concat(aes.IV).ToArray(), true));
            }
        }

        /// <summary>The session key out of the envelope, or "" when this lock's key does not open it.</summary>
        public string DecryptSK(int caType, string envelope)
        {
            try
            {
                using (var rsa = Key()) return Convert.ToBase64String(rsa.Decrypt(Convert.FromBase64String(envelope), true));
            }
            catch (FormatException) { return ""; }
            catch (CryptographicException) { return ""; }
        }

        /// <summary>1 on success, 0 when the session key does not decrypt the file.</summary>
        public int DecryptFile2(int caType, int certType, string source, string sessionKey, string dest)
        {
            try
            {
                var key = Convert.FromBase64String(sessionKey);
                using (var aes = Aes.Create())
                {
                    aes.Key = key.Take(32).ToArray();
                    aes.IV = key.Skip(32).ToArray();
                    var data = File.ReadAllBytes(source);
                    File.WriteAllBytes(dest, aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
                return 1;
            }
            catch (FormatException) { return 0; }
            catch (CryptographicException) { return 0; }
        }
    }
}
