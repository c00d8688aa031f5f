/*
 * Algorithm identifiers as uint enums. Each CryptAlg value is the sum of one class, one type and
 * one SID from the other three enums. For example, CALG_DES 26113 = 24576 (ALG_CLASS_DATA_ENCRYPT)
 * + 1536 (ALG_TYPE_BLOCK) + 1 (ALG_SID_DES), and CALG_MD5 32771 = 32768 (ALG_CLASS_HASH) + 0
 * (ALG_TYPE_ANY) + 3 (ALG_SID_MD5). Classes use bits from 8192 up, types use 512 to 3072, and SIDs
 * stay below 512.
 */
namespace DALMELIO.Framework
{
    public enum CryptAlg : uint
    {
        CALG_MD2 = 32769,
        CALG_MD4 = 32770,
        CALG_MD5 = 32771,
        /// <summary>
        /// CALG_SHA and CALG_SHA1 share 32772, so ToString on that value yields only one of the two
        /// names. Compare values, not names.
        /// </summary>
        CALG_SHA = 32772,
        CALG_SHA1 = 32772,
        CALG_MAC = 32773,
        CALG_RSA_SIGN = 9216,
        CALG_DSS_SIGN = 8704,
        CALG_NO_SIGN = 8192,
        CALG_RSA_KEYX = 41984,
        CALG_DES = 26113,
        CALG_3DES_112 = 26121,
        CALG_3DES = 26115,
        CALG_DESX = 26116,
        CALG_RC2 = 26114,
        CALG_RC4 = 26625,
        CALG_SEAL = 26626,
        CALG_DH_SF = 43521,
        CALG_DH_EPHEM = 43522,
        CALG_AGREEDKEY_ANY = 43523,
        CALG_KEA_KEYX = 43524,
        CALG_HUGHES_MD5 = 40963,
        CALG_SKIPJACK = 26122,
        CALG_TEK = 26123,
        CALG_CYLINK_MEK = 26124,
        CALG_SSL3_SHAMD5 = 32776,
        CALG_SSL3_MASTER = 19457,
        CALG_SCHANNEL_MASTER_HASH = 19458,
        CALG_SCHANNEL_MAC_KEY = 19459,
        CALG_SCHANNEL_ENC_KEY = 19463,
        CALG_PCT1_MASTER = 19460,
        CALG_SSL2_MASTER = 19461,
        CALG_TLS1_MASTER = 19462,
        CALG_RC5 = 26125,
        CALG_HMAC = 32777,
        CALG_TLS1PRF = 32778,
        CALG_HASH_REPLACE_OWF = 32779,
        CALG_AES_128 = 26126,
        CALG_AES_192 = 26127,
        CALG_AES_256 = 26128,
        CALG_AES = 26129,
        CALG_SHA_256 = 32780,
        CALG_SHA_384 = 32781,
        CALG_SHA_512 = 32782,
        CALG_ECDH = 43525,
        CALG_ECMQV = 40961,
        CALG_ECDSA = 8707,
    }

    /// <summary>
    /// ALG_CLASS_ALL 57344 is 8192 + 16384 + 32768, the three class bits. ANDing an identifier with
    /// it keeps only the class, e.g. 26113 &amp; 57344 = 24576, the data-encrypt class.
    /// </summary>
    public enum CryptAlgClass : uint
    {
        ALG_CLASS_ANY = 0,
        ALG_CLASS_SIGNATURE = 8192,
        ALG_CLASS_MSG_ENCRYPT = 16384,
        ALG_CLASS_DATA_ENCRYPT = 24576,
        ALG_CLASS_HASH = 32768,
        ALG_CLASS_KEY_EXCHANGE = 40960,
        ALG_CLASS_ALL = 57344,
    }

    /// <summary>
    /// SID numbers repeat across classes: 1 is RSA_PKCS, DES, RC4, MD2, DH_SANDF, SSL3_MASTER and
    /// ECMQV, and the three *_ANY members are all 0. A SID alone does not pick an algorithm, and
    /// ToString on a shared value returns just one of its names, so read a SID together with its
    /// class and type.
    /// </summary>
    public enum CryptAlgSID : uint
    {
        ALG_SID_ANY = 0,
        ALG_SID_RSA_ANY = 0,
        ALG_SID_RSA_PKCS = 1,
        ALG_SID_RSA_MSATWORK = 2,
        ALG_SID_RSA_ENTRUST = 3,
        ALG_SID_RSA_PGP = 4,
        ALG_SID_DSS_ANY = 0,
        ALG_SID_DSS_PKCS = 1,
        ALG_SID_DSS_DMS = 2,
        ALG_SID_ECDSA = 3,
        ALG_SID_DES = 1,
        ALG_SID_3DES = 3,
        ALG_SID_DESX = 4,
        ALG_SID_IDEA = 5,
        ALG_SID_CAST = 6,
        ALG_SID_SAFERSK64 = 7,
        ALG_SID_SAFERSK128 = 8,
        ALG_SID_3DES_112 = 9,
        ALG_SID_CYLINK_MEK = 12,
        ALG_SID_RC5 = 13,
        ALG_SID_AES_128 = 14,
        ALG_SID_AES_192 = 15,
        ALG_SID_AES_256 = 16,
        ALG_SID_AES = 17,
        ALG_SID_SKIPJACK = 10,
        ALG_SID_TEK = 11,
        ALG_SID_RC2 = 2,
        ALG_SID_RC4 = 1,
        ALG_SID_SEAL = 2,
        ALG_SID_DH_SANDF = 1,
        ALG_SID_DH_EPHEM = 2,
        ALG_SID_AGREED_KEY_ANY = 3,
        ALG_SID_KEA = 4,
        ALG_SID_ECDH = 5,
        ALG_SID_MD2 = 1,
        ALG_SID_MD4 = 2,
        ALG_SID_MD5 = 3,
        ALG_SID_SHA = 4,
        ALG_SID_SHA1 = 4,
        ALG_SID_MAC = 5,
        ALG_SID_RIPEMD = 6,
        ALG_SID_RIPEMD160 = 7,
        ALG_SID_SSL3SHAMD5 = 8,
        ALG_SID_HMAC = 9,
        ALG_SID_TLS1PRF = 10,
        ALG_SID_HASH_REPLACE_OWF = 11,
        ALG_SID_SHA_256 = 12,
        ALG_SID_SHA_384 = 13,
        ALG_SID_SHA_512 = 14,
        ALG_SID_SSL3_MASTER = 1,
        ALG_SID_SCHANNEL_MASTER_HASH = 2,
        ALG_SID_SCHANNEL_MAC_KEY = 3,
        ALG_SID_PCT1_MASTER = 4,
        ALG_SID_SSL2_MASTER = 5,
        ALG_SID_TLS1_MASTER = 6,
        ALG_SID_SCHANNEL_ENC_KEY = 7,
        ALG_SID_ECMQV = 1,
    }

    /// <summary>
    /// ALG_TYPE_ANY 0 is the type carried by hash identifiers and some key-exchange ones, e.g.
    /// CALG_SHA_256 32780 = 32768 + 0 + 12.
    /// </summary>
    public enum CryptAlgType : uint
    {
        ALG_TYPE_ANY = 0,
        ALG_TYPE_DSS = 512,
        ALG_TYPE_RSA = 1024,
        ALG_TYPE_BLOCK = 1536,
        ALG_TYPE_STREAM = 2048,
        ALG_TYPE_DH = 2560,
        ALG_TYPE_SECURECHANNEL = 3072,
    }
}
