/*
 * Data shapes for the JSON exchanged with the QR service, matched to JSON keys by property name
 * through Newtonsoft.Json. Each PostReturn_ type is one response carrying a numeric code, which
 * callers compare with 200, along with success, msg, errorCode and an operation-specific data
 * object. PostOn_DecryptInfo and EncryptedKeyData describe the upload request that DecryptFile
 * serializes into businessData.
 */
using System.Collections.Generic;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// 获取加密证书信息返回实体
    /// </summary>
    public class PostReturn_EncryptInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public EncryptInfo_data data { get; set; }
    }

    /// <summary>
    /// Read by the encrypt branch of PollingQrStatus: encryptionUserType "01" selects personalName
    /// as the CA name, otherwise orgName is used.
    /// </summary>
    public class EncryptInfo_data
    {
        public string tid { get; set; }
        public string personalName { get; set; }
        public string telephoneNumber { get; set; }
        public string idCardHash { get; set; }
        public string orgCode { get; set; }
        public string orgName { get; set; }
        public string encryptionUserType { get; set; }//加密使用者类型
        public string publicKeyAlgorithm { get; set; }//加密公钥算法
        public string caOrgCode { get; set; }//加密机构类型
        public string encryptionCertSn { get; set; }//加密公钥序列号
        public string encryptionCert { get; set; }//加密公钥证书
        public string signatureCertSn { get; set; }
        public string signatureCert { get; set; }
        public string signatureData { get; set; }
        public string dataSignatureValue { get; set; }
    }

    /// <summary>
    /// 上传数字信封
    /// </summary>
    public class PostReturn_EncryptionStrTo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public EncryptionStrTo_data data { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
    }

    /// <summary>
    /// Has no members, because DecryptFile checks only the upload response's code.
    /// </summary>
    public class EncryptionStrTo_data
    { }

    /// <summary>
    /// 获取解密信息返回实体
    /// </summary>
    public class PostReturn_GetDecryptInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public List<GetDecryptInfo_data> data { get; set; } // 两种账号解密就返回两个数据
    }

    public class GetDecryptInfo_data
    {
        public string tid { get; set; }
        public string decryptStatusInfo { get; set; }//解密结果信息
        public string decryptStatus { get; set; }//解密状态值： 0=解密成功（解密成功可返回解密密钥）、 1=解密中（尚未处理，暂时不用返回解密密钥，间隔一段时间主动查询解密状态值）、 -1=解密异常（提示异常原因，可能是由于解密用户与加密用户不一致等原因造成
        /// <summary>
        /// DecryptFile returns this value when decryptStatus is "0".
        /// </summary>
        public string decryptedKey { get; set; }//解密密钥
        public string encryptedKeyDataEnvelopeId { get; set; }//对称密钥数据信封编码
    }

    /// <summary>
    /// 上传数字信封请求实体
    /// </summary>
    public class PostOn_DecryptInfo
    {
        /// <summary>
        /// tid and accessToken come from the decrypt scan's cached fields.
        /// </summary>
        public string tid { get; set; }
        public string accessToken { get; set; }
        public List<EncryptedKeyData> encryptedKeyDataEnvelopeList { get; set; }
    }

    public class EncryptedKeyData
    {
        /// <summary>
        /// DecryptFile fills one of these per upload and gives it a fresh GUID as its id.
        /// </summary>
        public string encryptedKeyDataEnvelopeId { get; set; }
        public string caOrgCode { get; set; }
        public string encryptionCertSn { get; set; }
        public string encryptionKey { get; set; }
        public string publicKeyAlgorithm { get; set; }
    }

    /// <summary>
    /// 获取扫码登录用户信息返回实体
    /// </summary>
    public class PostReturn_LoginInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public LoginInfo_data data { get; set; }
    }

    /// <summary>
    /// Login result: loginUserType "01" selects personalName, otherwise orgName is used, and
    /// orgCode becomes the cached legal code.
    /// </summary>
    public class LoginInfo_data
    {
        public string tid { get; set; }
        public string orgTransactionCode { get; set; }
        public string personalTransactionCode  { get; set; }
        public string idCardHash { get; set; }
        public string orgCode { get; set; }
        public string orgName { get; set; }
        public string loginUserType { get; set; }
        public string personalName { get; set; }
        public string pubCert { get; set; }
        public string signatureCert { get; set; }
        public string publicKeyAlgorithm { get; set; }
        public string telephoneNumber { get; set; }
        public string idCardType { get; set; }
        public string orgLicenceType { get; set; }
        public string caOrgCode { get; set; }
        public string signatureCertSn { get; set; }
        public string dataSignatureValue { get; set; }
        public string signatureData { get; set; }
    }

    /// <summary>
    /// 获取扫码轮询二维码状态返回实体
    /// </summary>
    public class PostReturn_PollingQrStatus
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public PollingQrStatus_data data { get; set; }
    }

    /// <summary>
    /// Carries the scanned status of one QR code together with its tid, type and creation time.
    /// </summary>
    public class PollingQrStatus_data
    {
        public string tid { get; set; }
        public string qrCodeType { get; set; }
        public string scannedStatus { get; set; }
        public string createTime { get; set; }
    }

    /// <summary>
    /// 获取扫码二维码返回实体
    /// </summary>
    public class PostReturn_QrCodeInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public QrCodeInfo_data data { get; set; }
    }

    /// <summary>
    /// tid is the id that every later poll and result request sends. qrCodeImageBase64 is a Base64
    /// string of the kind QRHelper.Base64StringToImage decodes.
    /// </summary>
    public class QrCodeInfo_data
    {
        public string tid { get; set; }
        public string qrCodeImageBase64 { get; set; }
        public string qrCodeShowText { get; set; }
        public string qrCodeJumpUrl { get; set; }
        public string hyperLinkText { get; set; }
    }

    /// <summary>
    /// 获取扫码签名值返回实体
    /// </summary>
    public class PostReturn_SignatureValue
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public SignatureValue_data data { get; set; }
    }

    /// <summary>
    /// PollingQrStatus copies these into the signature cache, and messageSignatureValue is what
    /// SignFile returns.
    /// </summary>
    public class SignatureValue_data
    {
        public string tid { get; set; }
        public string messageSignatureValue { get; set; }
        public string signatureMessage { get; set; }
        public string signatureCertSn { get; set; }
        public string signatureCert { get; set; }
        public string publicKeyAlgorithm { get; set; }
        public string caOrgCode { get; set; }
        public string signatureUserType { get; set; }
    }

    /// <summary>
    /// 获取解密用户信息返回实体
    /// </summary>
    public class PostReturn_SignInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public SignInfo_data data { get; set; }
    }

    /// <summary>
    /// PollingQrStatus keeps only accessToken, which DecryptFile later sends back with the
    /// envelope.
    /// </summary>
    public class SignInfo_data
    {
        public string tid { get; set; }
        public string accessToken { get; set; }
        public string decryptionUserType { get; set; }
        public string idCardHash { get; set; }
        public string orgCode { get; set; }
    }
    /// <summary>
    /// 验证证书实体类
    /// </summary>
    public class PostReturn_VerifySignatureInfo
    {
        public int code { get; set; }
        public bool success { get; set; }
        public string msg { get; set; }
        public string errorCode { get; set; }
        public VerifySignInfo_data data { get; set; }
    }

    /// <summary>
    /// VerifySignFile returns this flag only when the response code is 200.
    /// </summary>
    public class VerifySignInfo_data
    {
        public bool verifySignatureResult { get; set; }
    }
}
