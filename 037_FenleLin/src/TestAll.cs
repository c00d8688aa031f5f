/*
 * A second driver that runs HashUtil, SM4Impl and SM2Impl on zero-filled arrays sized to meet
 * their input rules, with a UtilTest flag set choosing which sections run. It prints lengths and
 * first bytes rather than comparing with expected values, so it only shows that the calls return.
 * Main1 is not the program entry point; Main in the other part of TestAll is.
 */
using System;
using System.IO;
namespace FenleLin
{
    partial class TestAll
    {
        static void Main1(string[] args)
        {
            // Flags are HashTest, SymKeyTest and AsymKeyTest in that order, so only the SM4
            // section runs and the certificate file below is not read.
            UtilTest test = new UtilTest(false, true, false);
            if (test.HashTest)
            {
                // The two-argument form takes a 64-byte public key and a message; the
                // three-argument form adds an ID as its last argument.
                byte[] val1 = HashUtil.dataPreProcessSM3(new byte[64], new byte[10]);
                byte[] val2 = HashUtil.dataPreProcessSM3(new byte[64], new byte[10], new byte[10]);
                byte[] val3 = HashUtil.sm3Data(new byte[10]);
                Console.WriteLine("Length: {0}", val1.Length);
                Console.WriteLine("data:{0}", val1[0]);
                Console.WriteLine("Length: {0}", val2.Length);
                Console.WriteLine("data:{0}", val2[0]);
                Console.WriteLine("Length: {0}", val3.Length);
                Console.WriteLine("data:{0}", val3[0]);
            }

            if (test.SymKeyTest)
            {
                SM4Impl sm4 = SM4Impl.getInstance();
                byte[] out1 = sm4.encData(new byte[16], new byte[16]);
                // new byte[16] meets both the 16-byte key rule and the whole-block ciphertext rule
                // in decData.
                byte[] out2 = sm4.decData(new byte[16], new byte[16]);
                Console.WriteLine("Length: {0},data:{1}", out1.Length, out1[0]);
                Console.WriteLine("Length: {0},data:{1}", out2.Length, out2[0]);

                // A 16-byte IV is required because the mode is CBC; this two-argument overload
                // always turns padding on.
                SM4Impl sm4_1 = SM4Impl.getInstance(SymEncryptionMode.CBC_MODE, new byte[16]);
                byte[] out3 = sm4_1.encData(new byte[16], new byte[16]);
                byte[] out4 = sm4_1.decData(new byte[16], new byte[16]);
                Console.WriteLine("Length: {0},data:{1}", out3.Length, out3[0]);
                Console.WriteLine("Length: {0},data:{1}", out4.Length, out4[0]);
            }

            if (test.AsymKeyTest)
            {
                SM2Impl sm2 = new SM2Impl();
                byte[] cert = File.ReadAllBytes(@"C:\Users\jdoe\Desktop\xxxxxxxxx.cer");
                bool out1 = sm2.publicKeyVerifySignature(new byte[64], new byte[32], new byte[64]);
                bool out2 = sm2.certVerifySignature(cert, new byte[32], new byte[64]);
                byte[] out3 = sm2.certEncrypt(cert, new byte[10]);
                byte[] out4 = sm2.privateKeyDecrypt(new byte[32], new byte[98]);

                Console.WriteLine("data:{0}", out1);
                Console.WriteLine("data:{0}", out2);
                Console.WriteLine("length:{0}", out3.Length);
                Console.WriteLine("length:{0}", out4.Length);
            }

            Console.ReadKey(true);

        }

    }
}
