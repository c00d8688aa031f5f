/*
 * Replacement for crypto_Win32_Release.dll (the native SM2/SM3/SM4 library that 037 FenleLin calls
 * through P/Invoke): the same 26 C exports, doing standard SM2 (GB/T 32918), SM3 (GB/T 32905) and
 * SM4 (GB/T 32907) through OpenSSL 3's libcrypto. Built by 037's csproj into
 * libcrypto_Win32_Release.so, which FenleLin.exe.config maps with a Mono <dllmap>.
 *
 * Contracts, as the C# callers use them:
 * - every function returning a status returns 0 on success, non-zero on failure;
 * - SM2 keys are raw: public key x||y (64 bytes, a leading 04 is accepted), private key d (32 bytes);
 * - SM2 signature is r||s (64 bytes) over a 32-byte digest (already Z-processed by the caller);
 * - SM2 ciphertext is C1||C3||C2 = x1||y1 (64) || SM3 hash (32) || C2 (same length as the message);
 * - length arguments passed by pointer hold the buffer size on entry and the bytes written on return;
 * - SM4 contexts start without padding; WRP_CIPHER_set_flag(ctx, WRP_FLAG_IS_PAD, 1) turns PKCS#7 on.
 */
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/ec.h>
#include <openssl/bn.h>
#include <openssl/obj_mac.h>
#include <openssl/core_names.h>
#include <openssl/param_build.h>
#include <openssl/asn1.h>

#define EXPORT __attribute__((visibility("default")))

#define MODE_PUB  0x0001u
#define MODE_PRIV 0x0002u
#define WRP_FLAG_IS_PAD 0x0001u

#define ERR_PARAM   0x0A000001
#define ERR_KEY     0x0A000002
#define ERR_CRYPTO  0x0A000003
#define ERR_BUFFER  0x0A000004
#define ERR_VERIFY  0x0A000005

typedef struct {
    EVP_PKEY *pkey;
    unsigned char pub[64];
    unsigned char priv[32];
    int has_pub;
    int has_priv;
} SM2_CTX_W;

/* ---------- SM2 ---------- */

EXPORT void *SM2_new(void)
{
    return calloc(1, sizeof(SM2_CTX_W));
}

EXPORT void SM2_free(void *p)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    if (ctx == NULL) return;
    EVP_PKEY_free(ctx->pkey);
    OPENSSL_cleanse(ctx->priv, sizeof(ctx->priv));
    free(ctx);
}

/* pub = d*G */
static int sm2_pub_from_priv(const unsigned char *d32, unsigned char *pub64)
{
    int ok = 0;
    EC_GROUP *g = EC_GROUP_new_by_curve_name(NID_sm2);
    EC_POINT *P = g ? EC_POINT_new(g) : NULL;
    BIGNUM *d = BN_bin2bn(d32, 32, NULL);
    unsigned char buf[65];
    if (g && P && d && EC_POINT_mul(g, P, d, NULL, NULL, NULL)
        && EC_POINT_point2oct(g, P, POINT_CONVERSION_UNCOMPRESSED, buf, sizeof(buf), NULL) == 65) {
        memcpy(pub64, buf + 1, 64);
        ok = 1;
    }
    BN_clear_free(d);
    EC_POINT_free(P);
    EC_GROUP_free(g);
    return ok;
}

static EVP_PKEY *sm2_make_pkey(const unsigned char *pub64, const unsigned char *priv32)
{
    EVP_PKEY *pkey = NULL;
    EVP_PKEY_CTX *pc = NULL;
    OSSL_PARAM_BLD *bld = OSSL_PARAM_BLD_new();
    OSSL_PARAM *params = NULL;
    BIGNUM *d = NULL;
    unsigned char pt[65];

    pt[0] = 0x04;
    memcpy(pt + 1, pub64, 64);
    if (bld == NULL
        || !OSSL_PARAM_BLD_push_utf8_string(bld, OSSL_PKEY_PARAM_GROUP_NAME, "SM2", 0)
        || !OSSL_PARAM_BLD_push_octet_string(bld, OSSL_PKEY_PARAM_PUB_KEY, pt, sizeof(pt)))
        goto end;
    if (priv32 != NULL) {
        d = BN_bin2bn(priv32, 32, NULL);
        if (d == NULL || !OSSL_PARAM_BLD_push_BN(bld, OSSL_PKEY_PARAM_PRIV_KEY, d))
            goto end;
    }
    params = OSSL_PARAM_BLD_to_param(bld);
    pc = EVP_PKEY_CTX_new_from_name(NULL, "SM2", NULL);
    if (params == NULL || pc == NULL || EVP_PKEY_fromdata_init(pc) <= 0
        || EVP_PKEY_fromdata(pc, &pkey, priv32 ? EVP_PKEY_KEYPAIR : EVP_PKEY_PUBLIC_KEY, params) <= 0)
        pkey = NULL;
end:
    EVP_PKEY_CTX_free(pc);
    OSSL_PARAM_free(params);
    OSSL_PARAM_BLD_free(bld);
    BN_clear_free(d);
    return pkey;
}

static int sm2_set_keys(SM2_CTX_W *ctx, const unsigned char *pub64, const unsigned char *priv32)
{
    EVP_PKEY *pkey = sm2_make_pkey(pub64, priv32);
    if (pkey == NULL) return ERR_KEY;
    EVP_PKEY_free(ctx->pkey);
    ctx->pkey = pkey;
    memcpy(ctx->pub, pub64, 64);
    ctx->has_pub = 1;
    if (priv32 != NULL) {
        memcpy(ctx->priv, priv32, 32);
        ctx->has_priv = 1;
    }
    return 0;
}

/* A new key pair; a caller-given random seeds the private key, else it comes from the RNG. */
EXPORT int SM2_gen_key(void *p, const unsigned char *random, unsigned int randomlen)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    unsigned char d32[32], pub[64];
    int rv = ERR_CRYPTO;
    EC_GROUP *g;
    BIGNUM *d, *nm1;
    if (ctx == NULL) return ERR_PARAM;
    g = EC_GROUP_new_by_curve_name(NID_sm2);
    d = BN_new();
    nm1 = g ? BN_dup(EC_GROUP_get0_order(g)) : NULL;
    if (g == NULL || d == NULL || nm1 == NULL || !BN_sub_word(nm1, 1)) goto end;
    if (random != NULL && randomlen > 0) {
        /* d = (random mod (n-1)) + 1, so 1 <= d <= n-1 */
        BN_CTX *bc = BN_CTX_new();
        int ok = bc && BN_bin2bn(random, (int)randomlen, d) && BN_mod(d, d, nm1, bc) && BN_add_word(d, 1);
        BN_CTX_free(bc);
        if (!ok) goto end;
    } else {
        do {
            if (!BN_priv_rand_range(d, nm1)) goto end;
        } while (BN_is_zero(d));
    }
    if (BN_bn2binpad(d, d32, 32) != 32 || !sm2_pub_from_priv(d32, pub)) goto end;
    rv = sm2_set_keys(ctx, pub, d32);
end:
    OPENSSL_cleanse(d32, sizeof(d32));
    BN_clear_free(d);
    BN_free(nm1);
    EC_GROUP_free(g);
    return rv;
}

EXPORT int SM2_init(void *p, const unsigned char *key, unsigned int len, unsigned int mode)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    unsigned char pub[64];
    if (ctx == NULL || key == NULL) return ERR_PARAM;
    if (mode == MODE_PUB) {
        if (len == 65 && key[0] == 0x04) { key++; len--; }
        if (len != 64) return ERR_PARAM;
        return sm2_set_keys(ctx, key, NULL);
    }
    if (mode == MODE_PRIV) {
        if (len != 32) return ERR_PARAM;
        if (!sm2_pub_from_priv(key, pub)) return ERR_KEY;
        return sm2_set_keys(ctx, pub, key);
    }
    return ERR_PARAM;
}

EXPORT int SM2_export(void *p, unsigned char *key, unsigned int *len, unsigned int mode)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    const unsigned char *src;
    unsigned int n;
    if (ctx == NULL || len == NULL) return ERR_PARAM;
    if (mode == MODE_PUB && ctx->has_pub) { src = ctx->pub; n = 64; }
    else if (mode == MODE_PRIV && ctx->has_priv) { src = ctx->priv; n = 32; }
    else return ERR_KEY;
    if (key == NULL) { *len = n; return 0; }
    if (*len < n) { *len = n; return ERR_BUFFER; }
    memcpy(key, src, n);
    *len = n;
    return 0;
}

EXPORT int SWSM2_Sign(void *p, const unsigned char *hash, unsigned int hashlen,
                      unsigned char *sigout, unsigned int *outlen)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    EVP_PKEY_CTX *pc = NULL;
    unsigned char der[128];
    size_t derlen = sizeof(der);
    const unsigned char *q = der;
    ECDSA_SIG *sig = NULL;
    const BIGNUM *r, *s;
    int rv = ERR_CRYPTO;
    if (ctx == NULL || !ctx->has_priv || hash == NULL || sigout == NULL || outlen == NULL) return ERR_PARAM;
    if (*outlen < 64) return ERR_BUFFER;
    pc = EVP_PKEY_CTX_new(ctx->pkey, NULL);
    if (pc == NULL || EVP_PKEY_sign_init(pc) <= 0
        || EVP_PKEY_sign(pc, der, &derlen, hash, hashlen) <= 0)
        goto end;
    sig = d2i_ECDSA_SIG(NULL, &q, (long)derlen);
    if (sig == NULL) goto end;
    ECDSA_SIG_get0(sig, &r, &s);
    if (BN_bn2binpad(r, sigout, 32) != 32 || BN_bn2binpad(s, sigout + 32, 32) != 32) goto end;
    *outlen = 64;
    rv = 0;
end:
    ECDSA_SIG_free(sig);
    EVP_PKEY_CTX_free(pc);
    return rv;
}

EXPORT int SWSM2_Verify(void *p, const unsigned char *hash, unsigned int hashlen,
                        const unsigned char *sig, unsigned int siglen)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    EVP_PKEY_CTX *pc = NULL;
    ECDSA_SIG *es = NULL;
    BIGNUM *r = NULL, *s = NULL;
    unsigned char *der = NULL;
    int derlen, rv = ERR_VERIFY;
    if (ctx == NULL || !ctx->has_pub || hash == NULL || sig == NULL || siglen != 64) return ERR_PARAM;
    es = ECDSA_SIG_new();
    r = BN_bin2bn(sig, 32, NULL);
    s = BN_bin2bn(sig + 32, 32, NULL);
    if (es == NULL || r == NULL || s == NULL || !ECDSA_SIG_set0(es, r, s)) {
        BN_free(r); BN_free(s);
        goto end;
    }
    derlen = i2d_ECDSA_SIG(es, &der);
    pc = EVP_PKEY_CTX_new(ctx->pkey, NULL);
    if (derlen > 0 && pc != NULL && EVP_PKEY_verify_init(pc) > 0
        && EVP_PKEY_verify(pc, der, (size_t)derlen, hash, hashlen) == 1)
        rv = 0;
end:
    OPENSSL_free(der);
    ECDSA_SIG_free(es);
    EVP_PKEY_CTX_free(pc);
    return rv;
}

/* OpenSSL's SM2 ciphertext is DER SEQUENCE { INTEGER x1, INTEGER y1, OCTET STRING C3, OCTET STRING C2 }. */
EXPORT int SM2_encrypt(void *p, const unsigned char *msg, unsigned int msglen,
                       unsigned char *outmsg, unsigned int *outlen)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    EVP_PKEY_CTX *pc = NULL;
    unsigned char *der = NULL;
    const unsigned char *q;
    size_t derlen = 0;
    STACK_OF(ASN1_TYPE) *seq = NULL;
    BIGNUM *x = NULL, *y = NULL;
    int rv = ERR_CRYPTO;
    if (ctx == NULL || !ctx->has_pub || msg == NULL || msglen == 0 || outmsg == NULL || outlen == NULL) return ERR_PARAM;
    if (*outlen < msglen + 96) return ERR_BUFFER;
    pc = EVP_PKEY_CTX_new(ctx->pkey, NULL);
    if (pc == NULL || EVP_PKEY_encrypt_init(pc) <= 0
        || EVP_PKEY_encrypt(pc, NULL, &derlen, msg, msglen) <= 0)
        goto end;
    der = OPENSSL_malloc(derlen);
    if (der == NULL || EVP_PKEY_encrypt(pc, der, &derlen, msg, msglen) <= 0) goto end;
    q = der;
    seq = d2i_ASN1_SEQUENCE_ANY(NULL, &q, (long)derlen);
    if (seq == NULL || sk_ASN1_TYPE_num(seq) != 4) goto end;
    {
        ASN1_TYPE *t0 = sk_ASN1_TYPE_value(seq, 0), *t1 = sk_ASN1_TYPE_value(seq, 1);
        ASN1_TYPE *t2 = sk_ASN1_TYPE_value(seq, 2), *t3 = sk_ASN1_TYPE_value(seq, 3);
        if (t0->type != V_ASN1_INTEGER || t1->type != V_ASN1_INTEGER
            || t2->type != V_ASN1_OCTET_STRING || t3->type != V_ASN1_OCTET_STRING
            || ASN1_STRING_length(t2->value.octet_string) != 32
            || (unsigned int)ASN1_STRING_length(t3->value.octet_string) != msglen)
            goto end;
        x = ASN1_INTEGER_to_BN(t0->value.integer, NULL);
        y = ASN1_INTEGER_to_BN(t1->value.integer, NULL);
        if (x == NULL || y == NULL || BN_bn2binpad(x, outmsg, 32) != 32 || BN_bn2binpad(y, outmsg + 32, 32) != 32)
            goto end;
        memcpy(outmsg + 64, ASN1_STRING_get0_data(t2->value.octet_string), 32);
        memcpy(outmsg + 96, ASN1_STRING_get0_data(t3->value.octet_string), msglen);
    }
    *outlen = msglen + 96;
    rv = 0;
end:
    BN_free(x);
    BN_free(y);
    sk_ASN1_TYPE_pop_free(seq, ASN1_TYPE_free);
    OPENSSL_free(der);
    EVP_PKEY_CTX_free(pc);
    return rv;
}

static ASN1_TYPE *asn1_int_from_bin(const unsigned char *b, int n)
{
    ASN1_TYPE *t = ASN1_TYPE_new();
    BIGNUM *bn = BN_bin2bn(b, n, NULL);
    ASN1_INTEGER *ai = bn ? BN_to_ASN1_INTEGER(bn, NULL) : NULL;
    BN_free(bn);
    if (t == NULL || ai == NULL) { ASN1_TYPE_free(t); ASN1_INTEGER_free(ai); return NULL; }
    ASN1_TYPE_set(t, V_ASN1_INTEGER, ai);
    return t;
}

static ASN1_TYPE *asn1_octets(const unsigned char *b, int n)
{
    ASN1_TYPE *t = ASN1_TYPE_new();
    ASN1_OCTET_STRING *os = ASN1_OCTET_STRING_new();
    if (t == NULL || os == NULL || !ASN1_OCTET_STRING_set(os, b, n)) {
        ASN1_TYPE_free(t); ASN1_OCTET_STRING_free(os); return NULL;
    }
    ASN1_TYPE_set(t, V_ASN1_OCTET_STRING, os);
    return t;
}

EXPORT int SM2_decrypt(void *p, const unsigned char *msg, unsigned int msglen,
                       unsigned char *outmsg, unsigned int *outlen)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    EVP_PKEY_CTX *pc = NULL;
    STACK_OF(ASN1_TYPE) *seq = NULL;
    ASN1_TYPE *t[4] = { NULL, NULL, NULL, NULL };
    unsigned char *der = NULL, *plain = NULL;
    int derlen, i, rv = ERR_CRYPTO;
    size_t plen = 0;
    if (ctx == NULL || !ctx->has_priv || msg == NULL || msglen <= 96 || outmsg == NULL || outlen == NULL) return ERR_PARAM;
    if (*outlen < msglen - 96) return ERR_BUFFER;
    seq = sk_ASN1_TYPE_new_null();
    t[0] = asn1_int_from_bin(msg, 32);
    t[1] = asn1_int_from_bin(msg + 32, 32);
    t[2] = asn1_octets(msg + 64, 32);
    t[3] = asn1_octets(msg + 96, (int)(msglen - 96));
    if (seq == NULL) goto end;
    for (i = 0; i < 4; i++) {
        if (t[i] == NULL || !sk_ASN1_TYPE_push(seq, t[i])) goto end;
        t[i] = NULL;
    }
    derlen = i2d_ASN1_SEQUENCE_ANY(seq, &der);
    pc = EVP_PKEY_CTX_new(ctx->pkey, NULL);
    if (derlen <= 0 || pc == NULL || EVP_PKEY_decrypt_init(pc) <= 0
        || EVP_PKEY_decrypt(pc, NULL, &plen, der, (size_t)derlen) <= 0)
        goto end;
    plain = OPENSSL_malloc(plen);
    if (plain == NULL || EVP_PKEY_decrypt(pc, plain, &plen, der, (size_t)derlen) <= 0) goto end;
    if (plen > *outlen) { rv = ERR_BUFFER; goto end; }
    memcpy(outmsg, plain, plen);
    *outlen = (unsigned int)plen;
    rv = 0;
end:
    for (i = 0; i < 4; i++) ASN1_TYPE_free(t[i]);
    sk_ASN1_TYPE_pop_free(seq, ASN1_TYPE_free);
    OPENSSL_free(der);
    OPENSSL_clear_free(plain, plen);
    EVP_PKEY_CTX_free(pc);
    return rv;
}

/* e = SM3(Z || M), Z = SM3(ENTL || ID || a || b || xG || yG || xA || yA) */
EXPORT void SM3_Digest_with_key(void *p, const unsigned char *id, unsigned int idlen,
                                const unsigned char *data, unsigned int datalen, unsigned char *md)
{
    SM2_CTX_W *ctx = (SM2_CTX_W *)p;
    EC_GROUP *g = EC_GROUP_new_by_curve_name(NID_sm2);
    BIGNUM *a = BN_new(), *b = BN_new(), *gx = BN_new(), *gy = BN_new();
    EVP_MD_CTX *mc = EVP_MD_CTX_new();
    unsigned char buf[32 * 4], z[32], entl[2];
    unsigned int n = 32;
    unsigned int bits = idlen * 8;
    if (ctx == NULL || !ctx->has_pub || g == NULL || a == NULL || b == NULL || gx == NULL || gy == NULL || mc == NULL
        || !EC_GROUP_get_curve(g, NULL, a, b, NULL)
        || !EC_POINT_get_affine_coordinates(g, EC_GROUP_get0_generator(g), gx, gy, NULL)
        || BN_bn2binpad(a, buf, 32) != 32 || BN_bn2binpad(b, buf + 32, 32) != 32
        || BN_bn2binpad(gx, buf + 64, 32) != 32 || BN_bn2binpad(gy, buf + 96, 32) != 32)
        goto end;
    entl[0] = (unsigned char)(bits >> 8);
    entl[1] = (unsigned char)bits;
    if (!EVP_DigestInit_ex(mc, EVP_sm3(), NULL)
        || !EVP_DigestUpdate(mc, entl, 2) || !EVP_DigestUpdate(mc, id, idlen)
        || !EVP_DigestUpdate(mc, buf, sizeof(buf)) || !EVP_DigestUpdate(mc, ctx->pub, 64)
        || !EVP_DigestFinal_ex(mc, z, &n)
        || !EVP_DigestInit_ex(mc, EVP_sm3(), NULL)
        || !EVP_DigestUpdate(mc, z, 32) || !EVP_DigestUpdate(mc, data, datalen)
        || !EVP_DigestFinal_ex(mc, md, &n))
        goto end;
end:
    EVP_MD_CTX_free(mc);
    BN_free(a); BN_free(b); BN_free(gx); BN_free(gy);
    EC_GROUP_free(g);
}

/* ---------- SM3 ---------- */

EXPORT const void *WRP_sm3(void)
{
    return EVP_sm3();
}

EXPORT void *WRP_DIGEST_CTX_new(void)
{
    return EVP_MD_CTX_new();
}

EXPORT void WRP_DIGEST_CTX_free(void *ctx)
{
    EVP_MD_CTX_free((EVP_MD_CTX *)ctx);
}

EXPORT unsigned int WRP_DIGEST_init(void *ctx, const void *digest)
{
    if (ctx == NULL || digest == NULL) return ERR_PARAM;
    return EVP_DigestInit_ex((EVP_MD_CTX *)ctx, (const EVP_MD *)digest, NULL) ? 0 : ERR_CRYPTO;
}

EXPORT unsigned int WRP_DIGEST_update(void *ctx, const unsigned char *data, unsigned int data_len)
{
    if (ctx == NULL || (data == NULL && data_len > 0)) return ERR_PARAM;
    return EVP_DigestUpdate((EVP_MD_CTX *)ctx, data, data_len) ? 0 : ERR_CRYPTO;
}

EXPORT unsigned int WRP_DIGEST_doFinal(void *ctx, unsigned char *md, unsigned int *md_size)
{
    unsigned int n;
    if (ctx == NULL || md == NULL || md_size == NULL) return ERR_PARAM;
    if ((int)*md_size < EVP_MD_CTX_get_size((EVP_MD_CTX *)ctx)) return ERR_BUFFER;
    if (!EVP_DigestFinal_ex((EVP_MD_CTX *)ctx, md, &n)) return ERR_CRYPTO;
    *md_size = n;
    return 0;
}

EXPORT unsigned int WRP_DIGEST_doDigest(void *ctx, const void *digest, const unsigned char *data, unsigned int data_len,
                                        unsigned char *md, unsigned int *md_size)
{
    unsigned int rv = WRP_DIGEST_init(ctx, digest);
    if (rv == 0) rv = WRP_DIGEST_update(ctx, data, data_len);
    if (rv == 0) rv = WRP_DIGEST_doFinal(ctx, md, md_size);
    return rv;
}

/* ---------- SM4 ---------- */

EXPORT const void *WRP_sm4_ecb(void)
{
    return EVP_sm4_ecb();
}

EXPORT const void *WRP_sm4_cbc(void)
{
    return EVP_sm4_cbc();
}

EXPORT void *WRP_CIPHER_CTX_new(void)
{
    return EVP_CIPHER_CTX_new();
}

EXPORT unsigned int WRP_CIPHER_CTX_free(void *ctx)
{
    EVP_CIPHER_CTX_free((EVP_CIPHER_CTX *)ctx);
    return 0;
}

static unsigned int cipher_init(void *ctx, const void *cipher, const unsigned char *key, const unsigned char *iv, int enc)
{
    if (ctx == NULL || cipher == NULL || key == NULL) return ERR_PARAM;
    if (!EVP_CipherInit_ex((EVP_CIPHER_CTX *)ctx, (const EVP_CIPHER *)cipher, NULL, key, iv, enc)) return ERR_CRYPTO;
    EVP_CIPHER_CTX_set_padding((EVP_CIPHER_CTX *)ctx, 0);
    return 0;
}

EXPORT unsigned int WRP_CIPHER_Encrypt_init(void *ctx, const void *cipher, const unsigned char *key, const unsigned char *iv)
{
    return cipher_init(ctx, cipher, key, iv, 1);
}

EXPORT unsigned int WRP_CIPHER_Decrypt_init(void *ctx, const void *cipher, const unsigned char *key, const unsigned char *iv)
{
    return cipher_init(ctx, cipher, key, iv, 0);
}

EXPORT void WRP_CIPHER_set_flag(void *ctx, unsigned int flag, unsigned int val)
{
    if (ctx != NULL && (flag & WRP_FLAG_IS_PAD))
        EVP_CIPHER_CTX_set_padding((EVP_CIPHER_CTX *)ctx, val ? 1 : 0);
}

EXPORT unsigned int WRP_CIPHER_Update(void *ctx, const unsigned char *intext, unsigned int inlen,
                                      unsigned char *outtext, unsigned int *outlen)
{
    int n = 0;
    if (ctx == NULL || outtext == NULL || outlen == NULL || (intext == NULL && inlen > 0)) return ERR_PARAM;
    if (*outlen < inlen) return ERR_BUFFER;
    if (!EVP_CipherUpdate((EVP_CIPHER_CTX *)ctx, outtext, &n, intext, (int)inlen)) return ERR_CRYPTO;
    *outlen = (unsigned int)n;
    return 0;
}

EXPORT unsigned int WRP_CIPHER_doFinal(void *ctx, unsigned char *remain_text, unsigned int *remain_textlen)
{
    int n = 0;
    if (ctx == NULL || remain_text == NULL || remain_textlen == NULL) return ERR_PARAM;
    if (*remain_textlen < 16) return ERR_BUFFER;
    if (!EVP_CipherFinal_ex((EVP_CIPHER_CTX *)ctx, remain_text, &n)) return ERR_CRYPTO;
    *remain_textlen = (unsigned int)n;
    return 0;
}
