/*
 * Windows CryptoAPI algorithm identifiers (ALG_ID), each built by ORing three fields: a
 * CryptAlgClass value starting at bit 13, a CryptAlgType value starting at bit 9, and a
 * CryptAlgSID number in the low nine bits. The three smaller enums only supply the parts, and
 * CryptAlg holds the finished values, which match the CryptoAPI CALG_ constants. SID numbers
 * repeat across families, so a SID alone does not name an algorithm; only the full combination of
 * class, type and SID does. Each field can be read back by masking its bit range.
 */
namespace DALMELIO.Core.WinAPI
{
    /// <summary>
    /// 加密算法ID定义
    /// </summary>
    public enum CryptAlg : uint
    {
        /// <summary>
        /// Each operand is cast to uint because C# has no | operator between different enum types.
        /// MD2 is 0 | 0x8000 | 1 = 0x8001.
        /// </summary>
        CALG_MD2            = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_MD2,
        CALG_MD4            = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_MD4,
        /// <summary>
        /// MD5 is 0x8000 | 3 = 0x8003, or 32771.
        /// </summary>
        CALG_MD5            = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_MD5,
        /// <summary>
        /// CALG_SHA and CALG_SHA1 have the same value, 0x8004, so converting that number back to a
        /// name may yield either one.
        /// </summary>
        CALG_SHA            = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_SHA,
        CALG_SHA1           = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_SHA,
        /// <summary>
        /// MAC is hash SID 5, so 0x8005.
        /// </summary>
        CALG_MAC            = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH    | (uint)CryptAlgSID.ALG_SID_MAC,

        /// <summary>
        /// Signature class 0x2000 with RSA type 0x400 and SID 0 gives 0x2400.
        /// </summary>
        CALG_RSA_SIGN       = (uint)CryptAlgType.ALG_TYPE_RSA | (uint)CryptAlgClass.ALG_CLASS_SIGNATURE| (uint)CryptAlgSID.ALG_SID_RSA_ANY,
        /// <summary>
        /// DSS type 0x200 in the signature class gives 0x2200.
        /// </summary>
        CALG_DSS_SIGN       = (uint)CryptAlgType.ALG_TYPE_DSS | (uint)CryptAlgClass.ALG_CLASS_SIGNATURE| (uint)CryptAlgSID.ALG_SID_DSS_ANY,
        /// <summary>
        /// With no type and no SID, only the bare signature class remains: 0x2000.
        /// </summary>
        CALG_NO_SIGN        = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_SIGNATURE| (uint)CryptAlgSID.ALG_SID_ANY,

        /// <summary>
        /// This uses the same RSA type and SID as CALG_RSA_SIGN but the key-exchange class 0xA000,
        /// giving 0xA400; only the class tells signing keys from key-exchange keys.
        /// </summary>
        CALG_RSA_KEYX       = (uint)CryptAlgType.ALG_TYPE_RSA | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE |(uint)CryptAlgSID.ALG_SID_RSA_ANY,

        /// <summary>
        /// Block type 0x600 plus data-encrypt class 0x6000 plus SID 1 gives 0x6601.
        /// </summary>
        CALG_DES            = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_DES,
        /// <summary>
        /// 3DES_112 uses SID 9 and gives 0x6609, while plain CALG_3DES uses SID 3 and gives 0x6603.
        /// </summary>
        CALG_3DES_112       = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_3DES_112,
        CALG_3DES           = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_3DES,
        CALG_DESX           = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_DESX,
        /// <summary>
        /// RC2 is block SID 2, so 0x6602.
        /// </summary>
        CALG_RC2            = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_RC2,
        /// <summary>
        /// Stream type 0x800 makes RC4 0x6801. SEAL is SID 2 of the stream family, giving 0x6802;
        /// it has the same SID number as RC2 but a different type.
        /// </summary>
        CALG_RC4            = (uint)CryptAlgType.ALG_TYPE_STREAM| (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_RC4,
        CALG_SEAL           = (uint)CryptAlgType.ALG_TYPE_STREAM| (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SEAL,

        /// <summary>
        /// Diffie-Hellman entries combine type 0xA00 with class 0xA000. SID 1 gives 0xAA01, and the
        /// next lines use SIDs 2 to 4, up to 0xAA04.
        /// </summary>
        CALG_DH_SF          = (uint)CryptAlgType.ALG_TYPE_DH | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_DH_SANDF,
        CALG_DH_EPHEM       = (uint)CryptAlgType.ALG_TYPE_DH | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_DH_EPHEM,
        CALG_AGREEDKEY_ANY  = (uint)CryptAlgType.ALG_TYPE_DH | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_AGREED_KEY_ANY,
        CALG_KEA_KEYX       = (uint)CryptAlgType.ALG_TYPE_DH | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_KEA,

        /// <summary>
        /// No type under the key-exchange class, with MD5's SID number 3, gives 0xA003.
        /// </summary>
        CALG_HUGHES_MD5     = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_MD5,

        /// <summary>
        /// SKIPJACK and TEK use block SIDs 10 and 11, giving 0x660A and 0x660B.
        /// </summary>
        CALG_SKIPJACK       = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SKIPJACK,
        CALG_TEK            = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_TEK,

        CALG_CYLINK_MEK     = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_CYLINK_MEK,
        /// <summary>
        /// A hash-class value with SID 8: 0x8008.
        /// </summary>
        CALG_SSL3_SHAMD5    = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_SSL3SHAMD5,
        /// <summary>
        /// Secure-channel type 0xC00 with message-encrypt class 0x4000 and SID 1 gives 0x4C01; the
        /// following secure-channel entries differ only in SID.
        /// </summary>
        CALG_SSL3_MASTER    = (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SSL3_MASTER,
        CALG_SCHANNEL_MASTER_HASH = (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SCHANNEL_MASTER_HASH,
        CALG_SCHANNEL_MAC_KEY= (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SCHANNEL_MAC_KEY,
        /// <summary>
        /// ENC_KEY takes SID 7 and gives 0x4C07, although it is listed before PCT1_MASTER, which
        /// has SID 4.
        /// </summary>
        CALG_SCHANNEL_ENC_KEY= (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SCHANNEL_ENC_KEY,
        CALG_PCT1_MASTER    = (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_PCT1_MASTER,
        CALG_SSL2_MASTER    = (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_SSL2_MASTER,
        CALG_TLS1_MASTER    = (uint)CryptAlgType.ALG_TYPE_SECURECHANNEL | (uint)CryptAlgClass.ALG_CLASS_MSG_ENCRYPT | (uint)CryptAlgSID.ALG_SID_TLS1_MASTER,
        /// <summary>
        /// RC5 is block SID 13, so 0x660D.
        /// </summary>
        CALG_RC5            = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_RC5,

        /// <summary>
        /// HMAC, TLS1PRF and HASH_REPLACE_OWF are hash SIDs 9 to 11: 0x8009, 0x800A and 0x800B.
        /// </summary>
        CALG_HMAC           = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_HMAC,
        CALG_TLS1PRF        = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_TLS1PRF,
        CALG_HASH_REPLACE_OWF= (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_HASH_REPLACE_OWF,

        /// <summary>
        /// AES-128, AES-192 and AES-256 take SIDs 14, 15 and 16 (0x660E, 0x660F, 0x6610), and
        /// generic AES takes 17 (0x6611).
        /// </summary>
        CALG_AES_128        = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_AES_128,
        CALG_AES_192        = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_AES_192,
        CALG_AES_256        = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_AES_256,
        CALG_AES            = (uint)CryptAlgType.ALG_TYPE_BLOCK | (uint)CryptAlgClass.ALG_CLASS_DATA_ENCRYPT | (uint)CryptAlgSID.ALG_SID_AES,

        /// <summary>
        /// SHA-256, SHA-384 and SHA-512 are hash SIDs 12 to 14: 0x800C, 0x800D and 0x800E.
        /// </summary>
        CALG_SHA_256        = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_SHA_256,
        CALG_SHA_384        = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_SHA_384,
        CALG_SHA_512        = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_HASH | (uint)CryptAlgSID.ALG_SID_SHA_512,

        /// <summary>
        /// ECDH reuses the Diffie-Hellman type: 0xA00 | 0xA000 | 5 = 0xAA05.
        /// </summary>
        CALG_ECDH           = (uint)CryptAlgType.ALG_TYPE_DH  | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_ECDH,
        /// <summary>
        /// ECMQV has no type: 0xA000 | 1 = 0xA001.
        /// </summary>
        CALG_ECMQV          = (uint)CryptAlgType.ALG_TYPE_ANY | (uint)CryptAlgClass.ALG_CLASS_KEY_EXCHANGE | (uint)CryptAlgSID.ALG_SID_ECMQV,
        /// <summary>
        /// ECDSA sits in the DSS type: 0x200 | 0x2000 | 3 = 0x2203.
        /// </summary>
        CALG_ECDSA          = (uint)CryptAlgType.ALG_TYPE_DSS | (uint)CryptAlgClass.ALG_CLASS_SIGNATURE | (uint)CryptAlgSID.ALG_SID_ECDSA,
    }

    /// <summary>
    /// 加密算法类型定义
    /// </summary>
    public enum CryptAlgType : uint
    {
        /// <summary>
        /// Type values start at bit 9 and stay below the class field at bit 13; a type reaching 16
        /// &lt;&lt; 9 (0x2000) would collide with the class bits.
        /// </summary>
        ALG_TYPE_ANY            = 0,
        /// <summary>
        /// 1 &lt;&lt; 9 is 0x200, and each following type steps up by 0x200, ending at 6 &lt;&lt; 9
        /// = 0xC00.
        /// </summary>
        ALG_TYPE_DSS            = (1 << 9),
        ALG_TYPE_RSA            = (2 << 9),
        ALG_TYPE_BLOCK          = (3 << 9),
        ALG_TYPE_STREAM         = (4 << 9),
        ALG_TYPE_DH             = (5 << 9),
        ALG_TYPE_SECURECHANNEL  = (6 << 9)
    }

    /// <summary>
    /// 加密类型代码定义
    /// </summary>
    public enum CryptAlgClass : uint
    {
        /// <summary>
        /// Class values start at bit 13: 1 &lt;&lt; 13 = 0x2000, rising to 5 &lt;&lt; 13 = 0xA000
        /// for key exchange.
        /// </summary>
        ALG_CLASS_ANY               = (0),
        ALG_CLASS_SIGNATURE         = (1 << 13),
        ALG_CLASS_MSG_ENCRYPT       = (2 << 13),
        ALG_CLASS_DATA_ENCRYPT      = (3 << 13),
        ALG_CLASS_HASH              = (4 << 13),
        ALG_CLASS_KEY_EXCHANGE      = (5 << 13),
        /// <summary>
        /// 7 &lt;&lt; 13 = 0xE000 sets all three class bits, so it covers every class value above.
        /// </summary>
        ALG_CLASS_ALL               = ((uint)(7 << 13))
    }

    /// <summary>
    /// 具体使用的加密算法定义
    /// </summary>
    public enum CryptAlgSID : uint
    {
        /// <summary>
        /// Many names below share a number, because SIDs are unique only within one type or class
        /// family. For example, 0 is named ALG_SID_ANY, ALG_SID_RSA_ANY and ALG_SID_DSS_ANY, so
        /// Enum.ToString cannot tell such names apart.
        /// </summary>
        ALG_SID_ANY             = 0,

        // RSA sub-ids
        ALG_SID_RSA_ANY         = 0,
        ALG_SID_RSA_PKCS        = 1,
        ALG_SID_RSA_MSATWORK    = 2,
        ALG_SID_RSA_ENTRUST     = 3,
        ALG_SID_RSA_PGP         = 4,
        // DSS sub-ids
        ALG_SID_DSS_ANY         = 0,
        ALG_SID_DSS_PKCS        = 1,
        ALG_SID_DSS_DMS         = 2,
        /// <summary>
        /// ECDSA is SID 3 in the DSS family and feeds CALG_ECDSA.
        /// </summary>
        ALG_SID_ECDSA           = 3,
        // Block cipher sub­IDs
        ALG_SID_DES             = 1,
        ALG_SID_3DES            = 3,
        ALG_SID_DESX            = 4,
        ALG_SID_IDEA            = 5,
        ALG_SID_CAST            = 6,
        ALG_SID_SAFERSK64       = 7,
        ALG_SID_SAFERSK128      = 8,
        ALG_SID_3DES_112        = 9,
        ALG_SID_CYLINK_MEK      = 12,
        ALG_SID_RC5             = 13,
        /// <summary>
        /// SIDs must stay below 512, the nine bits under the type field; at 17, AES is the largest
        /// SID used here.
        /// </summary>
        ALG_SID_AES_128         = 14,
        ALG_SID_AES_192         = 15,
        ALG_SID_AES_256         = 16,
        ALG_SID_AES             = 17,
        ALG_SID_SKIPJACK        = 10,
        ALG_SID_TEK             = 11,
        // RC2 sub-ids
        ALG_SID_RC2             = 2,
        // RC4 sub-ids
        ALG_SID_RC4             = 1,
        ALG_SID_SEAL            = 2,
        // Diffie-Hellman sub-ids
        ALG_SID_DH_SANDF        = 1,
        ALG_SID_DH_EPHEM        = 2,
        ALG_SID_AGREED_KEY_ANY  = 3,
        ALG_SID_KEA             = 4,
        /// <summary>
        /// ECDH continues the Diffie-Hellman numbering at 5.
        /// </summary>
        ALG_SID_ECDH            = 5,
        // Hash sub ids
        ALG_SID_MD2             = 1,
        ALG_SID_MD4             = 2,
        ALG_SID_MD5             = 3,
        ALG_SID_SHA             = 4,
        /// <summary>
        /// SHA and SHA1 are both 4, so either name yields the same hash identifier.
        /// </summary>
        ALG_SID_SHA1            = 4,
        ALG_SID_MAC             = 5,
        ALG_SID_RIPEMD          = 6,
        ALG_SID_RIPEMD160       = 7,
        ALG_SID_SSL3SHAMD5      = 8,
        ALG_SID_HMAC            = 9,
        ALG_SID_TLS1PRF         = 10,
        ALG_SID_HASH_REPLACE_OWF= 11,
        /// <summary>
        /// The SHA-2 SIDs 12 to 14 follow HASH_REPLACE_OWF at 11.
        /// </summary>
        ALG_SID_SHA_256         = 12,
        ALG_SID_SHA_384         = 13,
        ALG_SID_SHA_512         = 14,
        // secure channel sub ids
        ALG_SID_SSL3_MASTER             = 1,
        ALG_SID_SCHANNEL_MASTER_HASH    = 2,
        ALG_SID_SCHANNEL_MAC_KEY        = 3,
        ALG_SID_PCT1_MASTER             = 4,
        ALG_SID_SSL2_MASTER             = 5,
        ALG_SID_TLS1_MASTER             = 6,
        /// <summary>
        /// ENC_KEY is 7, the last secure-channel SID, after TLS1_MASTER at 6.
        /// </summary>
        ALG_SID_SCHANNEL_ENC_KEY        = 7,
        // Algorithm sub ids for Elliptic Curve Cryptography (ECC)
        ALG_SID_ECMQV                   = 1,
    }
}
