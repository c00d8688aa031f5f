/*
 * Program entry point for the checks. Main runs the SM2, preprocessing, SM3 and SM4 checks in turn
 * through the public SM2Impl, SM4Impl and HashUtil types, printing one True/False line per
 * comparison. The SM4 checks run twice, with padding on and with padding off, using the same key,
 * plaintext and IV, so their expected outputs line up block by block. Each check builds its own
 * data and nothing is shared between them. There is no exception handler, so a throw in any step
 * ends Main and the later checks do not run.
 */
using System;
using System.Linq;
using System.Text;
using FenleLin;
using System.IO;
namespace FenleLin
{
    partial class TestAll
    {
        /// <summary>
        /// The order is fixed; a failure in testSM2, such as a missing certificate file, stops
        /// every check after it.
        /// </summary>
        static void Main(string[] args)
        {

            //SM2 test
            testSM2();

            //SM2 testSM2Pre
            testSM2Pre();

            //SM3 test
            testSM3();

            //SM4 test 开填充
            testSM4Pad();

            //SM4 test 关填充
            testSM4NoPad();

            // Waits for one key press without echoing it, so the results stay on screen.
            Console.ReadKey(true);
        }

        /// <summary>
        /// Runs the SM2 checks through IAsymKeyOperateUtil with the same keys, message, stored
        /// signature and stored ciphertext that Test passes to the static SM2 calls.
        /// </summary>
        private static void testSM2()
        {
            IAsymKeyOperateUtil sm2Impl = new SM2Impl();
            // ReadAllBytes throws if the file is missing or unreadable; this happens before any
            // SM2 check, so nothing from testSM2 is printed in that case.
            byte[] cert = File.ReadAllBytes(@"C:\Users\jdoe\Desktop\88888.cer");
            // Same 32-byte private key and 64-byte public key as Test; the round trip below prints
            // True only if they are a matching pair.
            byte[] privateKey = new byte[] {
                        (byte)0x03, (byte)0x2D, (byte)0x19, (byte)0x73, (byte)0x3C,
                        (byte)0x76, (byte)0xD9, (byte)0xA3, (byte)0xC6, (byte)0xD8, (byte)0xFB, (byte)0x45,
                        (byte)0xB7, (byte)0xD9, (byte)0xA4, (byte)0xA1, (byte)0x1E, (byte)0x30, (byte)0xD5,
                        (byte)0x40, (byte)0xD0, (byte)0x2D, (byte)0x56, (byte)0x9B, (byte)0x2C, (byte)0xD5,
                        (byte)0xD5, (byte)0xBB, (byte)0xB5, (byte)0xE1, (byte)0xEB, (byte)0x84
                    };
            byte[] publicKey = new byte[] {
                        (byte)0x24, (byte)0x36, (byte)0x03, (byte)0xA8, (byte)0x61, (byte)0x26,
                        (byte)0x0A, (byte)0x0B, (byte)0x57, (byte)0xEA, (byte)0xDB, (byte)0x2E, (byte)0x4E,
                        (byte)0x2E, (byte)0xB7, (byte)0x7A, (byte)0x7A, (byte)0x1D, (byte)0x85, (byte)0x90,
                        (byte)0x8B, (byte)0x70, (byte)0xC7, (byte)0x2E, (byte)0x53, (byte)0xDB, (byte)0x83,
                        (byte)0x08, (byte)0xC6, (byte)0x63, (byte)0x93, (byte)0x00, (byte)0xFE, (byte)0x57,
                        (byte)0xF5, (byte)0xE7, (byte)0x32, (byte)0x29, (byte)0x42, (byte)0xF1, (byte)0x76,
                        (byte)0x24, (byte)0x7B, (byte)0x8E, (byte)0x39, (byte)0xA2, (byte)0xB1, (byte)0x13,
                        (byte)0x31, (byte)0xCF, (byte)0xC2, (byte)0x9B, (byte)0x90, (byte)0xA7, (byte)0x12,
                        (byte)0xD6, (byte)0xBD, (byte)0xB7, (byte)0x21, (byte)0x20, (byte)0x91, (byte)0x84,
                        (byte)0x9C, (byte)0xDD
                    };
            byte[] plainText = new byte[] {
                        (byte)0x70, (byte)0x44, (byte)0xD0, (byte)0xC0, (byte)0xF1, (byte)0x8A,
                        (byte)0x47, (byte)0xFF, (byte)0x36, (byte)0xD2, (byte)0x37, (byte)0x2B, (byte)0xB6,
                        (byte)0x0C, (byte)0x65, (byte)0x3C, (byte)0x1A, (byte)0xCB, (byte)0xC2, (byte)0x71,
                        (byte)0xE1, (byte)0xDB, (byte)0xBD, (byte)0xCF, (byte)0x58, (byte)0x30, (byte)0x56,
                        (byte)0x2D, (byte)0xE5, (byte)0x6D, (byte)0x6E, (byte)0x71
                    };
            byte[] signature = new byte[] {
                        (byte)0x3A, (byte)0xD7, (byte)0x12, (byte)0x06,
                        (byte)0xC9, (byte)0x0E, (byte)0x8C, (byte)0x36, (byte)0x6C, (byte)0xE1, (byte)0xBA,
                        (byte)0xDC, (byte)0x23, (byte)0xBA, (byte)0x9B, (byte)0x48, (byte)0x50, (byte)0xD4,
                        (byte)0xE5, (byte)0x72, (byte)0x62, (byte)0x07, (byte)0x22, (byte)0x31, (byte)0x74,
                        (byte)0xDA, (byte)0xCE, (byte)0x43, (byte)0x20, (byte)0x12, (byte)0x5D, (byte)0x11,
                        (byte)0x45, (byte)0x38, (byte)0x3E, (byte)0xE0, (byte)0x6C, (byte)0x5D, (byte)0xAE,
                        (byte)0x77, (byte)0xD7, (byte)0x04, (byte)0x8B, (byte)0x5E, (byte)0x37, (byte)0xFF,
                        (byte)0x06, (byte)0xBE, (byte)0x4D, (byte)0x51, (byte)0x9A, (byte)0x2B, (byte)0xF8,
                        (byte)0x4D, (byte)0x76, (byte)0x64, (byte)0xCB, (byte)0x7B, (byte)0x81, (byte)0x39,
                        (byte)0x93, (byte)0x39, (byte)0xF2, (byte)0x30
                    };
            // The 128-byte stored ciphertext, 96 bytes longer than the 32-byte plainText.
            byte[] cipherText = new byte[] {
                        (byte)0x82, (byte)0x24, (byte)0x79, (byte)0x9B, (byte)0x6A,
                        (byte)0x63, (byte)0x8F, (byte)0x57, (byte)0xFE, (byte)0x38, (byte)0x3E, (byte)0xF9,
                        (byte)0x96, (byte)0x79, (byte)0xC4, (byte)0x1D, (byte)0xA7, (byte)0x97, (byte)0x84,
                        (byte)0xF4, (byte)0x16, (byte)0x4A, (byte)0x25, (byte)0x11, (byte)0x79, (byte)0xD6,
                        (byte)0xAA, (byte)0xCC, (byte)0x16, (byte)0x8D, (byte)0x1B, (byte)0x25, (byte)0xB5,
                        (byte)0x78, (byte)0x63, (byte)0xA5, (byte)0x99, (byte)0x77, (byte)0x69, (byte)0x75,
                        (byte)0x2E, (byte)0xAC, (byte)0x78, (byte)0x7F, (byte)0x16, (byte)0x44, (byte)0x5D,
                        (byte)0xAF, (byte)0x93, (byte)0xA9, (byte)0x07, (byte)0x8F, (byte)0x99, (byte)0x55,
                        (byte)0xE0, (byte)0x61, (byte)0x8D, (byte)0xC2, (byte)0xA9, (byte)0xB1, (byte)0xF9,
                        (byte)0x11, (byte)0x0B, (byte)0x9F, (byte)0x85, (byte)0x62, (byte)0x06, (byte)0x3C,
                        (byte)0xA0, (byte)0x9B, (byte)0x45, (byte)0xCB, (byte)0x6B, (byte)0x51, (byte)0x86,
                        (byte)0x34, (byte)0x3D, (byte)0x30, (byte)0x53, (byte)0x13, (byte)0xE3, (byte)0xD6,
                        (byte)0x91, (byte)0xAD, (byte)0x2E, (byte)0x27, (byte)0xA4, (byte)0x6D, (byte)0x13,
                        (byte)0xAB, (byte)0x42, (byte)0xDA, (byte)0x1E, (byte)0xEE, (byte)0x5B, (byte)0xB5,
                        (byte)0x17, (byte)0x38, (byte)0xC3, (byte)0x0A, (byte)0x6E, (byte)0x52, (byte)0x52,
                        (byte)0x24, (byte)0xDD, (byte)0xEE, (byte)0x34, (byte)0x9B, (byte)0x8C, (byte)0x4A,
                        (byte)0x14, (byte)0x02, (byte)0x1F, (byte)0x82, (byte)0x55, (byte)0x5A, (byte)0x86,
                        (byte)0x3C, (byte)0xD3, (byte)0xEB, (byte)0x6D, (byte)0x37, (byte)0xF2, (byte)0x04,
                        (byte)0xBC, (byte)0x1D, (byte)0x1B, (byte)0x6B
                    };

            // publicKeyEncrypt and privateKeyDecrypt must agree on the ciphertext layout for this
            // round trip to print True. The fresh ciphertext itself is not compared, because SM2
            // encryption is randomized.
            byte[] outdata = sm2Impl.publicKeyEncrypt(publicKey, plainText);
            byte[] data = sm2Impl.privateKeyDecrypt(privateKey, outdata);
            Console.WriteLine("testSM2 public key encrypt,private dectypt:" + plainText.SequenceEqual(data).ToString());
            // Decrypts the same stored value that Test passes to SM2.decrypt; it must come back as
            // exactly the 32 plainText bytes.
            data = sm2Impl.privateKeyDecrypt(privateKey, cipherText);
            Console.WriteLine("testSM2 private decrypt:" + plainText.SequenceEqual(data).ToString());
            // SM2 verify Signature
            bool ret = sm2Impl.publicKeyVerifySignature(publicKey, plainText, signature);
            Console.WriteLine("testSM2 public key verify:" + ret.ToString());
        }

        /// <summary>
        /// Same check as testSM2Pre in Test, but through HashUtil.dataPreProcessSM3; the public
        /// key, message, ID and expected 32 bytes are identical.
        /// </summary>
        private static void testSM2Pre()
        {
            byte[] publicKey = new byte[] {
                        (byte)0xE0, (byte)0x7F, (byte)0x50, (byte)0x33, (byte)0xBF,
                        (byte)0xE4, (byte)0xCD, (byte)0xEE, (byte)0xC6, (byte)0xB5, (byte)0xA7, (byte)0x45,
                        (byte)0x0A, (byte)0x9C, (byte)0xDC, (byte)0xCE, (byte)0xF4, (byte)0x1F, (byte)0x38,
                        (byte)0x3E, (byte)0x71, (byte)0x88, (byte)0x05, (byte)0x0F, (byte)0xC5, (byte)0x3B,
                        (byte)0xC8, (byte)0x18, (byte)0xA5, (byte)0x6E, (byte)0x9E, (byte)0x10, (byte)0x8A,
                        (byte)0x2B, (byte)0x74, (byte)0x8B, (byte)0x51, (byte)0x2B, (byte)0x2C, (byte)0x74,
                        (byte)0x5A, (byte)0x7A, (byte)0xBB, (byte)0x0C, (byte)0x7C, (byte)0xF4, (byte)0x4F,
                        (byte)0xD0, (byte)0xB7, (byte)0xB5, (byte)0xD3, (byte)0x91, (byte)0x53, (byte)0x14,
                        (byte)0x3E, (byte)0x0D, (byte)0x9A, (byte)0x37, (byte)0xC9, (byte)0x59, (byte)0x19,
                        (byte)0x49, (byte)0xE7, (byte)0xA8
                    };
            // Expected 32-byte output for the public key, message and ID below.
            byte[] predigest = new byte[] {
                        (byte)0x16, (byte)0x6A, (byte)0xE3, (byte)0x89,
                        (byte)0x27, (byte)0x06, (byte)0xF7, (byte)0x42, (byte)0x3C, (byte)0xB2, (byte)0xFB,
                        (byte)0xB9, (byte)0x9E, (byte)0x16, (byte)0xF9, (byte)0xEA, (byte)0x3C, (byte)0xF0,
                        (byte)0x7E, (byte)0xE3, (byte)0xE1, (byte)0x44, (byte)0x03, (byte)0x39, (byte)0x95,
                        (byte)0x06, (byte)0x1A, (byte)0xC0, (byte)0x20, (byte)0x1F, (byte)0x65, (byte)0x62
                    };
            byte[] plainText = Encoding.ASCII.GetBytes("abc");
            byte[] id = Encoding.ASCII.GetBytes("1234567812345678");
            byte[] newPredigest = HashUtil.dataPreProcessSM3(publicKey, plainText, id);
            Console.WriteLine("testSM3 " + predigest.SequenceEqual(newPredigest).ToString());
        }

        /// <summary>
        /// HashUtil.sm3Data is expected to give the same 32-byte digest for "abc" as SM3.sm3Digest
        /// does in Test.
        /// </summary>
        private static void testSM3()
        {

            byte[] plainText = Encoding.ASCII.GetBytes("abc");
            byte[] digest = new byte[] {
                        (byte)0x66, (byte)0xC7, (byte)0xF0, (byte)0xF4, (byte)0x62,
                        (byte)0xEE, (byte)0xED, (byte)0xD9, (byte)0xD1, (byte)0xF2, (byte)0xD4, (byte)0x6B,
                        (byte)0xDC, (byte)0x10, (byte)0xE4, (byte)0xE2, (byte)0x41, (byte)0x67, (byte)0xC4,
                        (byte)0x87, (byte)0x5C, (byte)0xF2, (byte)0xF7, (byte)0xA2, (byte)0x29, (byte)0x7D,
                        (byte)0xA0, (byte)0x2B, (byte)0x8F, (byte)0x4B, (byte)0xA8, (byte)0xE0
                    };
            byte[] result = HashUtil.sm3Data(plainText);
            Console.WriteLine("testSM3 " + digest.SequenceEqual(result).ToString());
        }

        /// <summary>
        /// SM4 with padding on, in ECB and CBC. The 16-byte input already fills one block, yet each
        /// expected ciphertext is 32 bytes. Its first 16 bytes equal the matching no-padding
        /// output, so padding adds a full extra block when the input is block-aligned.
        /// </summary>
        private static void testSM4Pad()
        {
            // getInstance(true) gives ECB with padding on; sm4NoPad holds that instance in this
            // method.
            ISymKeyOperateUtil sm4NoPad = SM4Impl.getInstance(true);
            byte[] keyInput = {
                        (byte)0x02, (byte)0xB4, (byte)0xE1, (byte)0x7A, (byte)0x7E, (byte)0x6E,
                        (byte)0xEF, (byte)0xFD, (byte)0x3A, (byte)0x39, (byte)0x17, (byte)0xDD, (byte)0xF1,
                        (byte)0x37, (byte)0x55, (byte)0xFD };
            byte[] plainTextInput = { (byte)0xCB, (byte)0x35, (byte)0x6C, (byte)0x87, (byte)0xAE,
                        (byte)0xA8, (byte)0x72, (byte)0x3D, (byte)0xD3, (byte)0xB3, (byte)0xA7, (byte)0x10,
                        (byte)0x1C, (byte)0xF6, (byte)0xE5, (byte)0xC7 };
            byte[] iv = {(byte)0x68, (byte)0x23, (byte)0x8B, (byte)0x16, (byte)0xBD,
                        (byte)0x98, (byte)0x36, (byte)0x99, (byte)0x2A, (byte)0x29, (byte)0x3D, (byte)0x4A,
                        (byte)0xBD, (byte)0xF0, (byte)0x1B, (byte)0xF9 };
            // 32 bytes for a 16-byte input; the first block matches the single block expected in
            // testSM4NoPad.
            byte[] cipherText = { (byte)0x15, (byte)0x90, (byte)0xA5, (byte)0xD3, (byte)0xC0,
                        (byte)0xA5, (byte)0xDD, (byte)0xA8, (byte)0x5B, (byte)0x4B, (byte)0x0B, (byte)0x5B,
                        (byte)0xE8, (byte)0x32, (byte)0x34, (byte)0xEB, (byte)0x7F, (byte)0xE1, (byte)0xE8,
                        (byte)0xB2, (byte)0x44, (byte)0xF5, (byte)0x5B, (byte)0xCC, (byte)0xE4, (byte)0xB9,
                        (byte)0xC0, (byte)0x90, (byte)0x05, (byte)0xBA, (byte)0xAD, (byte)0x8A  } ;
            // Also 32 bytes; the first block equals the one-block CBC result without padding,
            // since CBC chains forward and the padding block comes last.
            byte[] cbc_cipher_text = { (byte)0xEA, (byte)0xBD, (byte)0xC7, (byte)0xC7,
                        (byte)0x2A, (byte)0xBB, (byte)0x22, (byte)0xDA, (byte)0x96, (byte)0x0E, (byte)0x27,
                        (byte)0x3D, (byte)0xDF, (byte)0x2B, (byte)0xA1, (byte)0xDF, (byte)0xBB, (byte)0x62,
                        (byte)0xC7, (byte)0xD3, (byte)0xE5, (byte)0xB8, (byte)0xEE, (byte)0xBD, (byte)0xB4,
                        (byte)0xCC, (byte)0x35, (byte)0x8C, (byte)0x26, (byte)0xB9, (byte)0x17, (byte)0x23  };

            // With padding on, encData accepts any non-empty length; only the 16-byte key and
            // non-empty data checks apply.
            byte[] out1 = sm4NoPad.encData(keyInput, plainTextInput);
            Console.WriteLine("testSM4 " + cipherText.SequenceEqual(out1).ToString());

            // Decrypts the fresh 32-byte output, which passes decData's whole-block check. A True
            // line shows that the extra padding block is removed, leaving the original 16 bytes.
            byte[] data1 = sm4NoPad.decData(keyInput, out1);
            Console.WriteLine("testSM4 " + plainTextInput.SequenceEqual(data1).ToString());

            // Because the mode is CBC, this overload checks that the IV is 16 bytes; a shorter IV
            // would throw before any encryption.
            ISymKeyOperateUtil sm4Cbc = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, iv, true);
            byte[] cbc_out1 = sm4Cbc.encData(keyInput, plainTextInput);
            Console.WriteLine("testSM4 " + cbc_cipher_text.SequenceEqual(cbc_out1).ToString());

            // Round trip on the 32-byte CBC output, using the IV the instance stored when it was
            // created.
            byte[] cbc_data1 = sm4Cbc.decData(keyInput, cbc_out1);
            Console.WriteLine("testSM4 " + plainTextInput.SequenceEqual(cbc_data1).ToString());

        }

        /// <summary>
        /// Same key, plaintext and IV as testSM4Pad but with padding off, so each expected
        /// ciphertext is one 16-byte block equal to the first half of its padded counterpart.
        /// </summary>
        private static void testSM4NoPad()
        {
            // ECB with padding off; encData accepts only lengths that are a multiple of 16, which
            // the 16-byte plaintext meets.
            ISymKeyOperateUtil sm4NoPad = SM4Impl.getInstance(false);
            byte[] keyInput = {
                        (byte)0x02, (byte)0xB4, (byte)0xE1, (byte)0x7A, (byte)0x7E, (byte)0x6E,
                        (byte)0xEF, (byte)0xFD, (byte)0x3A, (byte)0x39, (byte)0x17, (byte)0xDD, (byte)0xF1,
                        (byte)0x37, (byte)0x55, (byte)0xFD };
            byte[] plainTextInput = { (byte)0xCB, (byte)0x35, (byte)0x6C, (byte)0x87, (byte)0xAE,
                        (byte)0xA8, (byte)0x72, (byte)0x3D, (byte)0xD3, (byte)0xB3, (byte)0xA7, (byte)0x10,
                        (byte)0x1C, (byte)0xF6, (byte)0xE5, (byte)0xC7 };
            byte[] iv = {(byte)0x68, (byte)0x23, (byte)0x8B, (byte)0x16, (byte)0xBD,
                        (byte)0x98, (byte)0x36, (byte)0x99, (byte)0x2A, (byte)0x29, (byte)0x3D, (byte)0x4A,
                        (byte)0xBD, (byte)0xF0, (byte)0x1B, (byte)0xF9 };
            byte[] cipherText = { (byte)0x15, (byte)0x90, (byte)0xA5, (byte)0xD3, (byte)0xC0,
                        (byte)0xA5, (byte)0xDD, (byte)0xA8, (byte)0x5B, (byte)0x4B, (byte)0x0B, (byte)0x5B,
                        (byte)0xE8, (byte)0x32, (byte)0x34, (byte)0xEB };
            byte[] cbc_cipher_text = { (byte)0xEA, (byte)0xBD, (byte)0xC7, (byte)0xC7,
                        (byte)0x2A, (byte)0xBB, (byte)0x22, (byte)0xDA, (byte)0x96, (byte)0x0E, (byte)0x27,
                        (byte)0x3D, (byte)0xDF, (byte)0x2B, (byte)0xA1, (byte)0xDF  };

            //without padding
            byte[] out1 = sm4NoPad.encData(keyInput, plainTextInput);
            // One block in, one block out: without padding the output length equals the input
            // length.
            Console.WriteLine("testSM4 " + cipherText.SequenceEqual(out1).ToString());

            byte[] data1 = sm4NoPad.decData(keyInput, out1);
            // decData gets the 16-byte output, a whole block; a True line means all 16 bytes come
            // back unchanged.
            Console.WriteLine("testSM4 " + plainTextInput.SequenceEqual(data1).ToString());

            // CBC with padding off; the IV passes the 16-byte check in getInstance and is reused
            // by both encData and decData below.
            ISymKeyOperateUtil sm4Cbc = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, iv, false);
            byte[] cbc_out1 = sm4Cbc.encData(keyInput, plainTextInput);
            Console.WriteLine("testSM4 " + cbc_cipher_text.SequenceEqual(cbc_out1).ToString());

            // Round trip through the same instance, so encryption and decryption use the same
            // stored IV.
            byte[] cbc_data1 = sm4Cbc.decData(keyInput, cbc_out1);
            Console.WriteLine("testSM4 " + plainTextInput.SequenceEqual(cbc_data1).ToString());

        }
    }
}
