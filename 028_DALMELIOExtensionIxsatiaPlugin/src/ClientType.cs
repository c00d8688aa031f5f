/*
 * Defines numeric identifiers for cryptographic algorithms and a four-edge rectangle struct. Each
 * CryptAlg value is the sum of one CryptAlgClass, one CryptAlgType and one CryptAlgSID value, so
 * those three enums describe its bit fields.
 */
namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public enum CryptAlg : uint
    {
        /// <summary>
        /// Members without a value take the previous one plus one. For example, CALG_MD5 is 32771,
        /// which is 32768 (ALG_CLASS_HASH) + 0 (ALG_TYPE_ANY) + 3 (ALG_SID_MD5). CALG_SHA and
        /// CALG_SHA1 both come out as 32772 and name the same value.
        /// </summary>
        CALG_MD2 = 32769U, CALG_MD4, CALG_MD5, CALG_SHA, CALG_SHA1 = 32772U, CALG_MAC,
        CALG_RSA_SIGN = 9216U, CALG_DSS_SIGN = 8704U, CALG_NO_SIGN = 8192U, CALG_RSA_KEYX = 41984U,
        CALG_DES = 26113U, CALG_3DES_112 = 26121U, CALG_3DES = 26115U, CALG_DESX = 26116U, CALG_RC2 = 26114U, CALG_RC4 = 26625U, CALG_SEAL = 26626U,
        CALG_DH_SF = 43521U, CALG_DH_EPHEM = 43522U, CALG_AGREEDKEY_ANY = 43523U, CALG_KEA_KEYX = 43524U,
        CALG_HUGHES_MD5 = 40963U, CALG_SKIPJACK = 26122U, CALG_TEK = 26123U, CALG_CYLINK_MEK = 26124U,
        CALG_SSL3_SHAMD5 = 32776U, CALG_SSL3_MASTER = 19457U, CALG_SCHANNEL_MASTER_HASH = 19458U, CALG_SCHANNEL_MAC_KEY = 19459U,
        CALG_SCHANNEL_ENC_KEY = 19463U, CALG_PCT1_MASTER = 19460U, CALG_SSL2_MASTER = 19461U, CALG_TLS1_MASTER = 19462U,
        CALG_RC5 = 26125U, CALG_HMAC = 32777U, CALG_TLS1PRF = 32778U, CALG_HASH_REPLACE_OWF = 32779U,
        /// <summary>
        /// For example, CALG_AES_256 is 24576 (data encrypt) + 1536 (block) + 16 (ALG_SID_AES_256).
        /// </summary>
        CALG_AES_128 = 26126U, CALG_AES_192 = 26127U, CALG_AES_256 = 26128U, CALG_AES = 26129U,
        CALG_SHA_256 = 32780U, CALG_SHA_384 = 32781U, CALG_SHA_512 = 32782U,
        CALG_ECDH = 43525U, CALG_ECMQV = 40961U, CALG_ECDSA = 8707U
    }

    public enum CryptAlgClass : uint
    {
        /// <summary>
        /// Classes are multiples of 8192 in bits 13 to 15. ALG_CLASS_ALL sets all three bits, so
        /// ANDing a CryptAlg with it yields the class; for example, 26128 gives 24576.
        /// </summary>
        ALG_CLASS_ANY, ALG_CLASS_SIGNATURE = 8192U, ALG_CLASS_MSG_ENCRYPT = 16384U,
        ALG_CLASS_DATA_ENCRYPT = 24576U, ALG_CLASS_HASH = 32768U, ALG_CLASS_KEY_EXCHANGE = 40960U,
        ALG_CLASS_ALL = 57344U
    }

    public enum CryptAlgSID : uint
    {
        /// <summary>
        /// Sub-identifiers are unique only within one class and type, so many names share a value,
        /// such as ALG_SID_DES and ALG_SID_RC4, which are both 1.
        /// </summary>
        ALG_SID_ANY, ALG_SID_RSA_ANY = 0U, ALG_SID_RSA_PKCS, ALG_SID_RSA_MSATWORK, ALG_SID_RSA_ENTRUST,
        ALG_SID_RSA_PGP, ALG_SID_DSS_ANY = 0U, ALG_SID_DSS_PKCS, ALG_SID_DSS_DMS,
        ALG_SID_ECDSA, ALG_SID_DES = 1U, ALG_SID_3DES = 3U, ALG_SID_DESX = 4U, ALG_SID_IDEA,
        ALG_SID_CAST, ALG_SID_SAFERSK64, ALG_SID_SAFERSK128, ALG_SID_3DES_112,
        ALG_SID_CYLINK_MEK = 12U, ALG_SID_RC5, ALG_SID_AES_128 = 14U, ALG_SID_AES_192,
        ALG_SID_AES_256, ALG_SID_AES, ALG_SID_SKIPJACK = 10U, ALG_SID_TEK, ALG_SID_RC2 = 2U,
        ALG_SID_RC4 = 1U, ALG_SID_SEAL = 2U, ALG_SID_DH_SANDF = 1U, ALG_SID_DH_EPHEM, ALG_SID_AGREED_KEY_ANY,
        ALG_SID_KEA, ALG_SID_ECDH, ALG_SID_MD2 = 1U, ALG_SID_MD4, ALG_SID_MD5, ALG_SID_SHA,
        ALG_SID_SHA1 = 4U, ALG_SID_MAC, ALG_SID_RIPEMD, ALG_SID_RIPEMD160, ALG_SID_SSL3SHAMD5,
        ALG_SID_HMAC, ALG_SID_TLS1PRF, ALG_SID_HASH_REPLACE_OWF, ALG_SID_SHA_256, ALG_SID_SHA_384, ALG_SID_SHA_512,
        ALG_SID_SSL3_MASTER = 1U, ALG_SID_SCHANNEL_MASTER_HASH, ALG_SID_SCHANNEL_MAC_KEY, ALG_SID_PCT1_MASTER,
        ALG_SID_SSL2_MASTER, ALG_SID_TLS1_MASTER, ALG_SID_SCHANNEL_ENC_KEY, ALG_SID_ECMQV = 1U
    }

    public enum CryptAlgType : uint
    {
        /// <summary>
        /// Types are multiples of 512 in bits 9 to 12, above the sub-identifier's low nine bits.
        /// </summary>
        ALG_TYPE_ANY, ALG_TYPE_DSS = 512U, ALG_TYPE_RSA = 1024U, ALG_TYPE_BLOCK = 1536U,
        ALG_TYPE_STREAM = 2048U, ALG_TYPE_DH = 2560U, ALG_TYPE_SECURECHANNEL = 3072U
    }

    public struct Rectangle
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

}
