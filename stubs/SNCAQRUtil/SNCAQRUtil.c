/*
 * Stand-in for SNCAQRUtil.dll (the phone QR-code CA's native client that 038's P11Helper calls, Windows only):
 * the same four Cdecl exports over OpenSSL 3, as a software token. The token holds one SM2 key pair and a
 * self-signed certificate, made on first use; every call computes from its input with that key.
 * Built by 038's csproj into libSNCAQRUtil.so, mapped for Mono by Garronix.Ca.SignUserControl.dll.config.
 *
 * Contracts, as P11Helper uses them (1 = success, 0 = failure; text buffers hold at most 2084 chars):
 * - QRGetEncPubLicCert(out cert): the encryption certificate, Base64 DER;
 * - QRDecrypt(in enc, out src64): enc is Base64 of an SM2 ciphertext (GM/T 0009 DER) to the token's key;
 *   src64 is the plaintext in Base64;
 * - QRSign(in src, out cert, out sign): SM2 signature (SM3, default ID, DER, Base64) over src's bytes, and the
 *   signing certificate;
 * - Pkcs7VerifyOnLine(in sign, in src64): checks such a signature over src64's decoded bytes against the token's
 *   certificate (here: offline).
 */
#include <string.h>
#include <openssl/evp.h>
#include <openssl/x509.h>
#include <openssl/bn.h>

#define EXPORT __attribute__((visibility("default")))
#define BUF 2084

static EVP_PKEY *key;
static X509 *cert;

static int ensure_token(void)
{
    if (key != NULL) return 1;
    EVP_PKEY *k = EVP_PKEY_Q_keygen(NULL, NULL, "SM2");
    X509 *c = X509_new();
    if (k == NULL || c == NULL) { EVP_PKEY_free(k); X509_free(c); return 0; }
    X509_set_version(c, 2);
    BIGNUM *serial = BN_new();
    BN_rand(serial, 63, BN_RAND_TOP_ANY, BN_RAND_BOTTOM_ANY);
    BN_to_ASN1_INTEGER(serial, X509_get_serialNumber(c));
    BN_free(serial);
    X509_gmtime_adj(X509_getm_notBefore(c), -86400);
    X509_gmtime_adj(X509_getm_notAfter(c), 365L * 86400);
    X509_NAME *name = X509_get_subject_name(c);
    X509_NAME_add_entry_by_txt(name, "CN", MBSTRING_UTF8, (const unsigned char *)"Software QR Token", -1, -1, 0);
    X509_set_issuer_name(c, name);
    X509_set_pubkey(c, k);
    if (X509_sign(c, k, EVP_sm3()) <= 0) { EVP_PKEY_free(k); X509_free(c); return 0; }
    key = k;
    cert = c;
    return 1;
}

static int to_b64(const unsigned char *in, int len, char *out)
{
    if (4 * ((len + 2) / 3) + 1 > BUF) return 0;
    EVP_EncodeBlock((unsigned char *)out, in, len);
    return 1;
}

static int from_b64(const char *in, unsigned char *out, int *outlen)
{
    int inlen = (int)strlen(in);
    if (inlen == 0 || inlen % 4 != 0 || 3 * inlen / 4 > BUF) return 0;
    int n = EVP_DecodeBlock(out, (const unsigned char *)in, inlen);
    if (n < 0) return 0;
    while (inlen > 0 && in[inlen - 1] == '=') { n--; inlen--; }
    *outlen = n;
    return 1;
}

static int cert_b64(char *out)
{
    unsigned char *der = NULL;
    int len = i2d_X509(cert, &der);
    int ok = len > 0 && to_b64(der, len, out);
    OPENSSL_free(der);
    return ok;
}

EXPORT short QRGetEncPubLicCert(char *encCert)
{
    return (short)(ensure_token() && cert_b64(encCert));
}

EXPORT short QRDecrypt(char *encData, char *sourceData64)
{
    unsigned char in[BUF], out[BUF];
    int inlen;
    size_t outlen = sizeof(out);
    if (!ensure_token() || !from_b64(encData, in, &inlen)) return 0;
    EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new(key, NULL);
    int ok = ctx != NULL && EVP_PKEY_decrypt_init(ctx) > 0 && EVP_PKEY_decrypt(ctx, out, &outlen, in, (size_t)inlen) > 0;
    EVP_PKEY_CTX_free(ctx);
    return (short)(ok && to_b64(out, (int)outlen, sourceData64));
}

EXPORT short QRSign(char *sourceData, char *signCert, char *signData)
{
    unsigned char sig[256];
    size_t siglen = sizeof(sig);
    if (!ensure_token()) return 0;
    EVP_MD_CTX *md = EVP_MD_CTX_new();
    int ok = md != NULL && EVP_DigestSignInit(md, NULL, EVP_sm3(), NULL, key) > 0
        && EVP_DigestSign(md, sig, &siglen, (const unsigned char *)sourceData, strlen(sourceData)) > 0;
    EVP_MD_CTX_free(md);
    return (short)(ok && to_b64(sig, (int)siglen, signData) && cert_b64(signCert));
}

EXPORT short Pkcs7VerifyOnLine(char *signedData, char *sourceData64)
{
    unsigned char sig[BUF], src[BUF];
    int siglen, srclen;
    if (!ensure_token() || !from_b64(signedData, sig, &siglen) || !from_b64(sourceData64, src, &srclen)) return 0;
    EVP_MD_CTX *md = EVP_MD_CTX_new();
    int ok = md != NULL && EVP_DigestVerifyInit(md, NULL, EVP_sm3(), NULL, X509_get0_pubkey(cert)) > 0
        && EVP_DigestVerify(md, sig, (size_t)siglen, src, (size_t)srclen) == 1;
    EVP_MD_CTX_free(md);
    return (short)ok;
}
