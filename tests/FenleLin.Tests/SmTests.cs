using System;
using System.Linq;
using System.Text;
using FenleLin;
using Xunit;

namespace FenleLin.Tests
{
    public class SmTests
    {
        /// <summary>
        /// Two hex characters per byte; a trailing odd character is dropped.
        /// </summary>
        static byte[] Hex(string s) => Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();

        // An SM2 key pair made with OpenSSL for these tests (d, and x||y of d*G).
        static readonly byte[] Priv = Hex("6045d4b72655652d1084d85db7b8b5e2c09b273e0d7cba975d992a14620cae88");
        /// <summary>
        /// 64 bytes: x then y, each 32 bytes, with no prefix byte.
        /// </summary>
        static readonly byte[] Pub = Hex("a695b4b2c9ed26367570d88cd634f0bd6ed21ff35a72945a7e8058e151c0c2e0" +
                                         "829f577356a3f75ccf3da2214160f204282b0db79f1cf510f3cc08400d8e82ef");

        [Fact]
        public void Sm3_and_Z_value_digest_give_the_standard_values()
        {
            // The SM3 digest of "abc" is compared with the standard value.
            Assert.Equal(Hex("66c7f0f462eeedd9d1f2d46bdc10e4e24167c4875cf2f7a2297da02b8f4ba8e0"),
                HashUtil.sm3Data(Encoding.ASCII.GetBytes("abc")));
            // the console's testSM2Pre vector
            byte[] pub = Hex("e07f5033bfe4cdeec6b5a7450a9cdccef41f383e7188050fc53bc818a56e9e10" +
                             "8a2b748b512b2c745a7abb0c7cf44fd0b7b5d39153143e0d9a37c9591949e7a8");
            // The space only splits the literal and is removed before parsing.
            Assert.Equal(Hex("166ae3892706f7423cb2fbb99e16f9ea3cf07ee3e14403399506 1ac0201f6562".Replace(" ", "")),
                HashUtil.dataPreProcessSM3(pub, Encoding.ASCII.GetBytes("abc"), Encoding.ASCII.GetBytes("1234567812345678")));
            // the default ID is 1234567812345678
            Assert.Equal(HashUtil.dataPreProcessSM3(pub, Encoding.ASCII.GetBytes("abc")),
                HashUtil.dataPreProcessSM3(pub, Encoding.ASCII.GetBytes("abc"), Encoding.ASCII.GetBytes("1234567812345678")));
        }

        [Fact]
        public void Sm2_signature_verifies_and_a_changed_message_fails()
        {
            var sm2 = new SM2Impl();
            byte[] e = HashUtil.dataPreProcessSM3(Pub, Encoding.UTF8.GetBytes("投标文件"));
            byte[] sig = SM2.sign(Priv, e);
            // The signature is raw r||s, 32 bytes each, not DER.
            Assert.Equal(64, sig.Length);
            Assert.True(sm2.publicKeyVerifySignature(Pub, e, sig));

            byte[] other = HashUtil.dataPreProcessSM3(Pub, Encoding.UTF8.GetBytes("投标文件2"));
            Assert.False(sm2.publicKeyVerifySignature(Pub, other, sig));
            // A 63-byte signature throws rather than returning false.
            Assert.Throws<Exception>(() => sm2.publicKeyVerifySignature(Pub, e, sig.Take(63).ToArray()));

            // the console's testSM2 signature vector (r||s over a 32-byte digest)
            Assert.True(sm2.publicKeyVerifySignature(
                Hex("243603a861260a0b57eadb2e4e2eb77a7a1d85908b70c72e53db8308c6639300fe57f5e7322942f176247b8e39a2b11331cfc29b90a712d6bdb7212091849cdd"),
                Hex("7044d0c0f18a47ff36d2372bb60c653c1acbc271e1dbbdcf5830562de56d6e71"),
                Hex("3ad71206c90e8c366ce1badc23ba9b4850d4e57262072231 74dace4320125d1145383ee06c5dae77d7048b5e37ff06be4d519a2bf84d7664cb7b81399339f230".Replace(" ", ""))));
        }

        [Fact]
        public void Sm2_encrypt_then_decrypt_and_the_wrong_key_is_refused()
        {
            var sm2 = new SM2Impl();
            byte[] data = Encoding.UTF8.GetBytes("SM4 session key 0123456789");
            byte[] c = sm2.publicKeyEncrypt(Pub, data);
            // The ciphertext is 96 bytes longer than the plaintext: a 64-byte point plus a 32-byte
            // SM3 digest.
            Assert.Equal(data.Length + 96, c.Length);
            Assert.Equal(data, sm2.privateKeyDecrypt(Priv, c));

            byte[] wrong = (byte[])Priv.Clone();
            // One bit of the key is flipped. Decryption must throw, not return other bytes.
            wrong[31] ^= 1;
            Assert.Throws<Exception>(() => sm2.privateKeyDecrypt(wrong, c));
        }

        [Fact]
        public void Sm4_ecb_gives_the_standard_ciphertext_and_round_trips_with_and_without_padding()
        {
            byte[] k = Hex("0123456789abcdeffedcba9876543210");
            var noPad = SM4Impl.getInstance(false);
            Assert.Equal(Hex("681edf34d206965e86b3e94f536e4246"), noPad.encData(k, k));
            Assert.Equal(k, noPad.decData(k, Hex("681edf34d206965e86b3e94f536e4246")));
            // Without padding, input that is not a whole 16-byte block is refused.
            Assert.Throws<Exception>(() => noPad.encData(k, new byte[15]));

            var pad = SM4Impl.getInstance();
            byte[] data = Encoding.UTF8.GetBytes("招标文件内容");
            byte[] c = pad.encData(k, data);
            // Padding always adds bytes: 18 UTF-8 bytes become 32, and a whole number of blocks
            // gains one more.
            Assert.Equal((data.Length / 16 + 1) * 16, c.Length);
            Assert.Equal(data, pad.decData(k, c));
        }

        [Fact]
        public void Sm4_cbc_round_trips_with_and_without_padding_and_depends_on_the_iv()
        {
            byte[] k = Hex("6df5d33c7f7ca5c363300097807365de");
            byte[] iv = Hex("68238b16bd9836992a293d4abdf01bf9");
            byte[] data = Hex("cb356c87aea8723dd3b3a7101cf6e5c7cb356c87aea8723dd3b3a7101cf6e5c7");

            var cbc = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, iv, false);
            byte[] c = cbc.encData(k, data);
            // Two equal 16-byte blocks with no padding stay 32 bytes.
            Assert.Equal(32, c.Length);
            Assert.NotEqual(c.Take(16), c.Skip(16));   // chained, unlike ECB on two equal blocks
            Assert.Equal(data, cbc.decData(k, c));

            var cbcPad = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, iv);
            byte[] cp = cbcPad.encData(k, data);
            // With padding, exact blocks gain one whole block: 32 becomes 48.
            Assert.Equal(48, cp.Length);
            Assert.Equal(data, cbcPad.decData(k, cp));

            // A zero IV must change the ciphertext for the same key and data.
            var otherIv = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, new byte[16], false);
            Assert.NotEqual(c, otherIv.encData(k, data));
        }
    }
}
