namespace SelbeZa
{
    /// <summary>
    /// 签章参数: what MainForm.ReadXml reads from the XML file and SignService sends to the CA share
    /// signing service.
    /// </summary>
    public class GALMEVANBuildParam
    {
        /// <summary>
        /// CA share component settings (the same fields as 028's ServiceIni).
        /// </summary>
        public ServiceIni m_caShareComponentConfig;

        /// <summary>
        /// Trading system settings.
        /// </summary>
        public TradingSystemConfig m_tradingSystemConfig = new TradingSystemConfig();

        /// <summary>
        /// The file to sign and where the signed file goes.
        /// </summary>
        public SignDocument m_document = new SignDocument();
    }

    public struct ServiceIni
    {
        public string tradingSystemCode;
        public string serviceUrl;
        public string clientId;
        public string clientSecret;
        public string signatureSecret;
        public string version;
    }

    public class TradingSystemConfig
    {
        public string callbackRequestUrl;
    }

    public class SignDocument
    {
        public string awaitingSignatureFilePath;
        public string awaitingSignatureFileName;
        public string signatureFileSavePath;
        public string signatureFileName;
    }
}
