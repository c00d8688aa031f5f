using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public static partial class EncryptionGM
    {
        /// <summary>
        /// SM2公钥加密随机密钥: encrypts the key to the certificate's SM2 public key and returns C1|C3|C2
        /// (C1 the 65-byte uncompressed point, C3 the 32-byte SM3 hash). parametersWithRandom carries the key
        /// and its curve for GetSm2CipherObject.
        /// </summary>
        private static byte[] EncryptKeyWithSM2(byte[] keyBytes, string pubkeyCert, out ParametersWithRandom parametersWithRandom)
        {
            var publicKey = GetPublickeyFromX509String(pubkeyCert);
            parametersWithRandom = new ParametersWithRandom(publicKey, new SecureRandom());
            var engine = new SM2Engine(SM2Engine.Mode.C1C3C2);
            engine.Init(true, parametersWithRandom);
            return engine.ProcessBlock(keyBytes, 0, keyBytes.Length);
        }
    }
}
