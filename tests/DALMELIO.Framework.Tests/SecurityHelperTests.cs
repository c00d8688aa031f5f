using System.IO;
using System.Linq;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    public class SecurityHelperTests
    {
        [Fact]
        public void AesFileRoundTripNeedsTheSameKey()
        {
            using (var dir = new TempDir())
            {
                // i * 7 wraps modulo 256, so the bytes vary instead of repeating one value.
                var data = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
                var plain = dir.File("p.bin");
                File.WriteAllBytes(plain, data);
                var enc = dir.File("p.enc");
                var dec = dir.File("p.dec");
                SecurityHelper.AESEncryptFile(plain, enc, "key-1");
                Assert.NotEqual(data, File.ReadAllBytes(enc));
                SecurityHelper.AESDecryptFile(enc, dec, "key-1");
                Assert.Equal(data, File.ReadAllBytes(dec));

                // A wrong key may either throw or give different bytes; the test accepts both.
                try { SecurityHelper.AESDecryptFile(enc, dec, "key-2"); }
                catch { return; }
                Assert.NotEqual(data, File.ReadAllBytes(dec));
            }
        }
    }
}
