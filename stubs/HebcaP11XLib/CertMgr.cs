// Stand-in for HebcaP11XLib (CA certificate COM library, Windows only). The component needs a vendor licence; no
// licence is valid here, so CertMgr refuses to create certificates, as the component does with a wrong licence.
// Cert is therefore only the interface the callers name; nothing here ever hands one out.
using System.Runtime.InteropServices;

namespace HebcaP11XLib
{
    [Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")]
    public class CertMgr
    {
        public string Licence { get; set; }

        public Cert CreateCertFromB64(string b64)
        {
            throw new COMException("组件授权无效");
        }
    }

    public interface Cert
    {
        string GetSerialNumberHex();
        string GMEncryptB64(string dataB64);
    }
}
