namespace DALMELIO.Core.Security
{
    /// <summary>
    /// 签名接口
    /// </summary>
    public interface ISecurityHandler
    {
        /// <summary>
        /// 签名程序
        /// </summary>
        bool Execute(ref string msg);

        /// <summary>
        /// message is passed by ref and must be assigned before the call.
        /// </summary>
        bool Decrypt(string inEncFile, string outZipFile, string caInfoXMLFile, ref string message);

        string GetCAName(string issuer, string keyUsage);

        string GetCertExtensionByOid();

        /// <summary>
        /// This overload returns only a result; the ref overload below also reports the failure
        /// text.
        /// </summary>
        bool VerifySign(string file, string key);

        /// <summary>
        /// 验签函数
        /// </summary>
        /// <param name="verifyFile">验签报文</param>
        /// <param name="caInfoXMLFile">解密输出的XML文件，成功时为解密输出XML路径</param>
        /// <param name="message">验签或解密失败时为错误信息</param>
        bool VerifySign(string verifyFile, string caInfoXMLFile, ref string message);
    }
}
