/*
 * Holds the session-facing side of SecurityService: CleanCaches empties the cached login, QR,
 * token and certificate fields, the getters hand those cached values to callers, and two static
 * fields locate the plugin's settings file and read the server URL from it when the type
 * initializes.
 */
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

using System.Reflection;

using Garronix.Ca.SignUserControl;

using DALMELIO.Extension.Ixsatia.Plugin.Util;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public partial class SecurityService
    {
        /// <summary>
        /// Resets each listed session field to an empty string or false; GetCAName and GetUserId
        /// read _CAName and _CAUserId, which this method leaves as they are, so those two getters
        /// keep returning their values after a clear.
        /// </summary>
        private void CleanCaches()
        {
            this._UUID = string.Empty;
            this._QrStatus = false;
            this._Secret = string.Empty;
            this._SignResult = string.Empty;
            this._EncryptSerialNum = string.Empty;
            this._SignSerialNum = string.Empty;
            this._SignPubKey = string.Empty;
            this._EncryptPubKey = string.Empty;
            this._SignCert = string.Empty;
            this._EncryptCert = string.Empty;
            this._Token = string.Empty;
            this._QRCODE = string.Empty;
            this.CompanyId = string.Empty;
            this._UserId = string.Empty;
            this._PlatformId = string.Empty;
            this._CertAlgorithmType = string.Empty;
            this._OpenId = string.Empty;
        }

        public string GetPublicSignKey()
        {
            return this._SignPubKey;
        }
        public string GetPublicEncryptKey()
        {
            return this._EncryptPubKey;
        }
        public string GetEncryptCertSN()
        {
            return this._EncryptSerialNum;
        }
        public string GetSignCertSN()
        {
            return this._SignSerialNum;
        }
        public string GetCAName()
        {
            return this._CAName;
        }
        /// <summary>
        /// Returns _CAUserId, not the _UserId field that CleanCaches empties.
        /// </summary>
        public string GetUserId()
        {
            return this._CAUserId;
        }
        public string GetIssuer()
        {
            // A constant, unaffected by CleanCaches or any session state.
            return "慧签APP";//app name
        }

        /// <summary>
        /// Settings file sits beside the plugin with the same name, e.g. Ixsatia.dll becomes
        /// Ixsatia.ini.
        /// </summary>
        private static string Ini = Path.ChangeExtension(System.Reflection.Assembly.GetExecutingAssembly().Location, "ini");
        /// <summary>
        /// Static initializers in one file run in textual order, so Ini is already set when this
        /// line reads it; moving URL above Ini would pass null as the file path.
        /// </summary>
        public static string URL = IniHelper.Get(Ini, "DownData_ServerURL", "http://server.example/xianapi-dev");
    }
}
