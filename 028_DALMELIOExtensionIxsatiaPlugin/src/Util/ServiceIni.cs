/*
 * Bundles six string settings into one value type; a default instance leaves all six null.
 */
namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public struct ServiceIni
    {
        public string tradingSystemCode;
        public string serviceUrl;
        public string clientId;
        public string clientSecret;
        public string signatureSecret;
        public string version;
    }
}
