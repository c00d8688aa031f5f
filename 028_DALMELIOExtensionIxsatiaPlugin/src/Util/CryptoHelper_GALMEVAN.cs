/*
 * Drives a QR-code scan workflow against a remote service for login, file signing, encryption and
 * decryption, and keeps each outcome in static fields that all callers share. ApplyQrCode clears
 * those fields, records the operation type and requests a QR code. PollingQrStatus then uses that
 * recorded type to ask whether the code was scanned and, once it was, fetches the matching result
 * into the fields. The public entry points each open a modal QR form, treat DialogResult.OK as a
 * completed scan, rethrow any exception the form stored, and then read the fields. Every request
 * is a PostParam filled from the ini-based configuration with a fresh nonce, timestamp and Basic
 * authorization, and it is signed last.
 */
using DALMELIO.Core;
using DALMELIO.Extension.Ixsatia.Plugin.Util;
using DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public static class CryptoHelper_GALMEVAN
    {
        /// <summary>
        /// Operation chosen by the last ApplyQrCode call. PollingQrStatus reads it to pick the
        /// serviceCode, so polling must follow ApplyQrCode for the same operation. CleanCaches does
        /// not reset it.
        /// </summary>
        public static StatusHelper.QRCodeType _QRCodeType;
        public static IntPtr ParentHandle = IntPtr.Zero;
        /// <summary>
        /// Transaction id of the scanned QR code. PollingQrStatus copies it from the QR response
        /// once a scan succeeds, and DecryptFile sends it with both of its requests.
        /// </summary>
        public static string _tid = string.Empty;
        public static string _resultMsg = string.Empty;
        //签名或加密使用者姓名
        public static string _CAName = string.Empty;
        //加密证书公钥cer
        public static string _EncryptPubKey = string.Empty;
        //加密证书公钥序列号
        public static string _EncryptSerialNum = string.Empty;
        //加密使用者类型
        public static string _userType = string.Empty;
        //加密公钥算法
        public static string _algorithmType = string.Empty;
        //加密证书持有者的身份证md5值
        public static string _idCardMD5 = string.Empty;
        //加密机构类型
        public static string _caOrgType = string.Empty;
        //签名或加密使用者部门代码
        public static string _legalCode = string.Empty;

        /// <summary>
        /// Token returned by the decrypt user-info request; DecryptFile uploads it together with
        /// the key envelope.
        /// </summary>
        public static string _AccessToken = string.Empty;

        /// <summary>
        /// Signature value, signature certificate serial number and signature certificate. The sign
        /// branch of PollingQrStatus fills all three, and the encrypt branch overwrites them from
        /// the encryption-certificate response.
        /// </summary>
        public static string _SignResult = string.Empty;
        public static string _SignSerialNum = string.Empty;
        public static string _SignPubKey = string.Empty;

        /// <summary>
        /// Becomes true only at the end of a completed post-scan fetch in PollingQrStatus;
        /// CleanCaches sets it back to false.
        /// </summary>
        public static bool _QrStatus = false;

        /// <summary>
        /// Configuration path: the running assembly's path with its extension replaced, so a.dll is
        /// paired with a.ini in the same folder.
        /// </summary>
        public static string Ini = System.IO.Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "ini");

        /// <summary>
        /// Read once when the class is first used. Each missing key yields an empty string, and
        /// later edits to the ini file do not reach this instance.
        /// </summary>
        public static ServiceIni serviceIni = new ServiceIni
        {
            tradingSystemCode = IniHelper.Get(Ini, "tradingSystemCode", ""),
            serviceUrl = IniHelper.Get(Ini, "serviceUrl", ""),
            clientId = IniHelper.Get(Ini, "clientId", ""),
            clientSecret = IniHelper.Get(Ini, "clientSecret", ""),
            signatureSecret = IniHelper.Get(Ini, "signatureSecret", ""),
            version = IniHelper.Get(Ini, "version", "")
        };

        /// <summary>
        /// Seconds between dt and the Unix epoch, with the epoch taken in local time.
        /// </summary>
        public static long ConvertDataTimeToLong(DateTime dt)
        {
            DateTime time_start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Cutting the last four digits of the tick count divides it by 10,000, which turns
            // 100-nanosecond ticks into milliseconds; the division below then gives seconds.
            // Example: 2.5 s is 25,000,000 ticks, which becomes 2500 ms and then 2.
            long lTime = long.Parse(dt.Subtract(time_start).Ticks.ToString().Substring(0, dt.Subtract(time_start).Ticks.ToString().Length - 4));
            return lTime / 1000;
        }

        /// <summary>
        /// 获取CA使用者名
        /// </summary>
        /// <returns></returns>
        public static string GetCAName()
        {
            // Runs the login scan and returns the name it stored. It returns null if the form or
            // scan threw, and an empty string on cancellation, because InitCompanyInfo clears the
            // fields in that case.
            try
            {
                _CAName = string.Empty;
                InitCompanyInfo();
                return _CAName;
            }
            catch
            {
                GEB7Logger.Error("读取使用者信息出现异常，请检查扫码是否正常！");
                return null;
            }
            finally
            {
                // All cached scan results, including the name just returned, are wiped afterwards,
                // so later calls cannot reuse this login's data.
                CleanCaches();
            }
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        public static bool InitCompanyInfo()
        {
            // ret stays false until the dialog returns OK, so any exception or cancellation before
            // that point leaves it false and triggers the cleanup below.
            bool ret = false;
            try
            {
                QRBaseForm form = new frmQRCode();
                ret = DialogResult.OK == form.ShowDialog();
                // An exception the form caught while running is rethrown here rather than lost. If
                // the dialog had already returned OK, the finally block keeps the cached fields.
                if (form.LastException != null) throw form.LastException;
                return ret;
            }
            finally
            {
                if (!ret)
                    CleanCaches();
            }
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        public static void CleanCaches()
        {
            _tid = string.Empty;
            _resultMsg = string.Empty;
            _CAName = string.Empty;
            _EncryptPubKey = string.Empty;
            _EncryptSerialNum = string.Empty;
            _userType = string.Empty;
            _algorithmType = string.Empty;
            _idCardMD5 = string.Empty;
            _caOrgType = string.Empty;
            _legalCode = string.Empty;
            _AccessToken = string.Empty;
            _SignResult = string.Empty;
            _SignPubKey = string.Empty;
            _SignSerialNum = string.Empty;
            _QrStatus = false;
        }

        /// <summary>
        /// Requests a new QR code for the given operation. signFilePath is used only for signing.
        /// idCardHash and userType matter only for decryption, where an empty one throws before any
        /// request is sent. A null orgCode appears as an empty string in the JSON.
        /// </summary>
        public static PostReturn_QrCodeInfo ApplyQrCode(StatusHelper.QRCodeType qrCodeType, string signFilePath = "", string idCardHash = null, string userType = null, string orgCode = null)
        {
            // Starting a new QR code discards every result left from the previous one.
            CleanCaches();

            string getQrCodeInfo_url = string.Empty;
            string stringSignatureValue = string.Empty;
            // Stored so that PollingQrStatus can reuse it to pick the same serviceCode.
            _QRCodeType = qrCodeType;
            // 加签前的业务数据字符串
            PostParam postParam = new PostParam();
            postParam.serviceIni = serviceIni;
            postParam.nonce = Guid.NewGuid().ToString().ToLower();
            // The timestamp is five minutes ahead of now, in Unix seconds.
            postParam.timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString();
            postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);

            switch (qrCodeType)
            {
                case StatusHelper.QRCodeType.登录:
                    postParam.serviceCode = "sharedLoginRegistration";
                    postParam.featureCode = "generateLoginQRCode";
                    // An empty businessData is left out of the signed string entirely. The encrypt
                    // case below also ends up empty, because getBusinessData returns an empty
                    // string for empty arguments.
                    postParam.businessData = "";
                    break;
                case StatusHelper.QRCodeType.签名:
                    postParam.serviceCode = "messageSignature";
                    postParam.featureCode = "generateMessageSignatureQRCode";
                    // The file's MD5 hash, not its contents, is sent as signatureMessage.
                    string hash = commonCryptoHelper.MD5FileHash(signFilePath);
                    postParam.businessData = postParam.getBusinessData("signatureMessage", hash);
                    break;
                case StatusHelper.QRCodeType.加密:
                    postParam.serviceCode = "messageEncrypt";
                    postParam.featureCode = "generateMessageEncryptQRCode";
                    postParam.businessData = postParam.getBusinessData("", "");
                    break;
                case StatusHelper.QRCodeType.解密:
                    if (string.IsNullOrEmpty(userType)) throw new Exception("CA使用者类型为空，解密失败！");
                    if (string.IsNullOrEmpty(idCardHash)) throw new Exception("个人CA身份证号哈希值为空，解密失败！");
                    postParam.serviceCode = "messageDecrypt";
                    postParam.featureCode = "generateMessageDecryptQRCode";
                    // Built by plain concatenation, so the three values are inserted without JSON
                    // escaping.
                    string changBusinessData = "{\"idCardHash\":\"" + idCardHash + "\",\"decryptionUserType\":\"" + userType + "\",\"orgCode\":\"" + orgCode + "\"}";
                    postParam.businessData = changBusinessData;
                    break;
            }

            // Computed after every other field is set, because all of them feed the signed string.
            // The hex is lower-cased before sending.
            postParam.signature = postParam.getSignature().ToLower();

            // The raw response is deserialized without checking code or success, so callers must
            // inspect the returned object.
            var getQrCodeInfo = HtmlRequstHelper.PostUrl(postParam, true);
            var getQrCodeInfo_JObj = Newtonsoft.Json.JsonConvert.DeserializeObject<PostReturn_QrCodeInfo>(getQrCodeInfo);
            return getQrCodeInfo_JObj;
        }


        /// <summary>
        /// Performs one poll and reports whether results are now cached. _QrStatus is not reset
        /// here, so a true left by an earlier successful poll stays true until CleanCaches runs.
        /// </summary>
        public static bool QueryQrStatus(PostReturn_QrCodeInfo qr)
        {
            PollingQrStatus(qr);
            return _QrStatus;
        }


        /// <summary>
        /// Two-step exchange. First it asks whether the QR code identified by qr.data.tid has been
        /// scanned. Only if it has does it fetch the operation's result and copy it into the static
        /// fields. A code that is not yet scanned changes nothing.
        /// </summary>
        public static void PollingQrStatus(PostReturn_QrCodeInfo qr)
        {
            try
            { 
                // 获取查询二维码状态POST加签前数据
                PostParam postParam = new PostParam
                {
                    serviceIni = serviceIni,
                    nonce = Guid.NewGuid().ToString().ToLower(),
                    timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString(),
                };
                postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
                // Uses the same service as the ApplyQrCode request, keyed by the stored
                // _QRCodeType.
                switch (_QRCodeType)
                {
                    case StatusHelper.QRCodeType.登录:
                        postParam.serviceCode = "sharedLoginRegistration";
                        break;
                    case StatusHelper.QRCodeType.签名:
                        postParam.serviceCode = "messageSignature";
                        break;
                    case StatusHelper.QRCodeType.加密:
                        postParam.serviceCode = "messageEncrypt";
                        break;
                    case StatusHelper.QRCodeType.解密:
                        postParam.serviceCode = "messageDecrypt";
                        break;
                }
                postParam.featureCode = "queryQRCodeScannedStatus";
                // The tid from the QR response identifies the code both here and in every result
                // request below.
                postParam.businessData = postParam.getBusinessData("tid", qr.data.tid);
                // 加签

                postParam.signature = postParam.getSignature().ToLower();


                // A false result ends this poll and leaves the fields unchanged.
                bool qrStatus = HtmlRequstHelper.HtmlRequestForPollingQrStatusDynamic(postParam);
                if (qrStatus)
                {
                    // The same PostParam is reused, so its fields are cleared and a new nonce,
                    // timestamp, authorization and signature are produced for the second request.
                    // serviceIni survives because clearData leaves it alone.
                    postParam.clearData();
                    postParam.nonce = Guid.NewGuid().ToString().ToLower();
                    postParam.timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString();
                    postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
                    switch (_QRCodeType)
                    {
                        case StatusHelper.QRCodeType.登录:
                            postParam.serviceCode = "sharedLoginRegistration";
                            postParam.featureCode = "getUserAuthInfo";
                            postParam.businessData = postParam.getBusinessData("tid", qr.data.tid);
                            postParam.signature = postParam.getSignature().ToLower();

                            PostReturn_LoginInfo loginInfo = HtmlRequstHelper.HtmlRequestForLoginInfoDynamic(postParam);
                            _tid = qr.data.tid;
                            // "01" selects the personal name; any other user type uses the
                            // organization name.
                            if (loginInfo.data.loginUserType == "01")
                            {
                                _CAName = loginInfo.data.personalName;
                            }
                            else
                            {
                                _CAName = loginInfo.data.orgName;
                            }
                            _legalCode = loginInfo.data.orgCode;
                            _resultMsg = qr.msg;
                            break;
                        case StatusHelper.QRCodeType.签名:
                            postParam.serviceCode = "messageSignature";
                            postParam.featureCode = "getMessageSignatureValue";
                            postParam.businessData = postParam.getBusinessData("tid", qr.data.tid);
                            postParam.signature = postParam.getSignature().ToLower();

                            // Besides the signature value, this response supplies the certificate,
                            // algorithm, CA organization code and user type that SignFile and the
                            // getters below return.
                            PostReturn_SignatureValue signValue = HtmlRequstHelper.HtmlRequestForSignatureValueDynamic(postParam);
                            _tid = qr.data.tid;
                            _SignResult = signValue.data.messageSignatureValue;
                            _SignSerialNum = signValue.data.signatureCertSn;
                            _SignPubKey = signValue.data.signatureCert;
                            _algorithmType = signValue.data.publicKeyAlgorithm;
                            _caOrgType = signValue.data.caOrgCode;
                            _userType = signValue.data.signatureUserType;
                            _resultMsg = qr.msg;
                            break;
                        case StatusHelper.QRCodeType.加密:
                            postParam.serviceCode = "messageEncrypt";
                            postParam.featureCode = "getUserEncryptionCert";
                            postParam.businessData = postParam.getBusinessData("tid", qr.data.tid);
                            postParam.signature = postParam.getSignature().ToLower();
                            // This response supplies the public key, serial number and algorithm
                            // that EncryptByCert needs. Missing values are only logged and are not
                            // treated as failures, so the scan still counts as successful.
                            PostReturn_EncryptInfo encryptInfo = HtmlRequstHelper.HtmlRequestForEncryptInfoDynamic(postParam);
                            _tid = qr.data.tid;
                            if (encryptInfo.data.encryptionUserType == "01")
                            {
                                _CAName = encryptInfo.data.personalName;
                            }
                            else
                            {
                                _CAName = encryptInfo.data.orgName;
                            }
                            //加密公钥证书
                            _EncryptPubKey = encryptInfo.data.encryptionCert;
                            if (string.IsNullOrEmpty(_EncryptPubKey)) GEB7Logger.Error("加密证书公钥为空，加密失败！");
                            //加密公钥序列号
                            _EncryptSerialNum = encryptInfo.data.encryptionCertSn;
                            if (string.IsNullOrEmpty(_EncryptSerialNum)) GEB7Logger.Error("加密证书序列号为空，加密失败！");
                            //加密证书公钥的身份证md5值
                            _idCardMD5 = encryptInfo.data.idCardHash;
                            if (string.IsNullOrEmpty(_idCardMD5)) GEB7Logger.Error("证件号哈希值为空，加密失败！");
                            //加密机构类型
                            _caOrgType = encryptInfo.data.caOrgCode;
                            if (string.IsNullOrEmpty(_caOrgType)) GEB7Logger.Error("CA机构编码为空，加密失败！");
                            //加密使用者类型
                            _userType = encryptInfo.data.encryptionUserType;
                            if (string.IsNullOrEmpty(_userType)) GEB7Logger.Error("用户类型为空，加密失败！");
                            //签名或加密使用者部门代码
                            _legalCode = encryptInfo.data.orgCode;
                            // A missing organization code becomes an empty string instead of being
                            // logged.
                            if (string.IsNullOrEmpty(_legalCode)) _legalCode = "";
                            //加密公钥算法
                            _algorithmType = encryptInfo.data.publicKeyAlgorithm;
                            if (string.IsNullOrEmpty(_algorithmType)) GEB7Logger.Error("公钥算法为空，加密失败！");
                            // These replace any cached signature values with the ones returned
                            // alongside the encryption certificate.
                            _SignSerialNum = encryptInfo.data.signatureCertSn;
                            _SignPubKey = encryptInfo.data.signatureCert;
                            _SignResult = encryptInfo.data.dataSignatureValue;
                            _resultMsg = qr.msg;
                            break;
                        // For decryption only the token and tid are kept, and DecryptFile uses
                        // both afterwards.
                        case StatusHelper.QRCodeType.解密:
                            postParam.serviceCode = "messageDecrypt";
                            postParam.featureCode = "getDecryptUserInfo";
                            postParam.businessData = postParam.getBusinessData("tid", qr.data.tid);
                            postParam.signature = postParam.getSignature().ToLower();
                            PostReturn_SignInfo getSignResult = HtmlRequstHelper.HtmlRequestForSignInfoDynamic(postParam);
                            _tid = qr.data.tid;
                            _AccessToken = getSignResult.data.accessToken;
                            if (string.IsNullOrEmpty(_AccessToken)) GEB7Logger.Error("授权令牌为空，解密失败！");
                            _resultMsg = qr.msg;
                            break;
                    }
                    // Reached only after a post-scan branch finished without throwing.
                    _QrStatus = true;
                }
            }
            catch (NetworkException ne)
            {
                // Network and other failures are both logged and then rethrown, so the caller
                // still receives the exception.
                GEB7Logger.Error(ne);
                throw ne;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Signs a file through a QR scan. It returns the signature value, sets hashcode to the
        /// file's MD5 and sets ZBRPublicKey to the signing certificate. On cancellation it sets msg
        /// and returns null, and leaves hashcode and ZBRPublicKey untouched.
        /// </summary>
        public static string SignFile(string file, ref string msg, ref string hashcode, ref string ZBRPublicKey)
        {
            CleanCaches();
            //显示二维码 用于签名
            QRBaseForm form = new frmQRCodeSign(file);
            bool ret = false;
            ret = DialogResult.OK == form.ShowDialog();
            // A stored form exception takes priority over the cancel message.
            if (form.LastException != null) throw form.LastException;
            if (!ret)
            {
                msg = "已取消操作，未扫码二维码！";
                return null;
            }

            // Computed locally with FileHelper after the scan, not taken from the service
            // response.
            hashcode = DALMELIO.Core.Util.FileHelper.GetMD5HashFromFile(file);
            ZBRPublicKey = _SignPubKey;
            return _SignResult;
        }

        /// <summary>
        /// 根据文档和签名信息验证证书
        /// </summary>
        /// <param name="file"></param>
        /// <param name="sign"></param>
        /// <param name="pkey"></param>
        /// <returns></returns>
        public static bool VerifySignFile(string file, string sign, string pkey)
        {
            // Asks the service to verify sign against the file's MD5 hash; the pkey argument is
            // sent as publicKeyAlgorithm. The result is false on a null response, on a code other
            // than 200, or on a negative verification.
            bool result = false;
            PostParam postParam = new PostParam();
            postParam.serviceIni = serviceIni;
            postParam.serviceCode = "messageSignature";
            postParam.featureCode = "verifySignatureValue";  // 对应参数格式文档里的serviceCode、 featureCode 两个
            postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
            
            postParam.nonce = Guid.NewGuid().ToString().ToLower();
            postParam.timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString();

            postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
            // The hash comes from the same helper ApplyQrCode used when signing, so the verified
            // message matches what was signed for that file.
            postParam.businessData = "{\"signatureMessage\":\"" + commonCryptoHelper.MD5FileHash(file) + "\",\"messageSignatureValue\":\"" + sign + "\",\"publicKeyAlgorithm\":\"" + pkey + "\"}"; // 加签前的业务数据字符串
            // 加签
            postParam.signature = postParam.getSignature().ToLower(); // 加签 

            var verifySignatureInfo = HtmlRequstHelper.PostUrl(postParam, true);
            var verifySignatureInfo_JObj = Newtonsoft.Json.JsonConvert.DeserializeObject<PostReturn_VerifySignatureInfo>(verifySignatureInfo);
            if (verifySignatureInfo_JObj != null)
            {
                if (verifySignatureInfo_JObj.code == 200)
                {
                    result = verifySignatureInfo_JObj.data.verifySignatureResult;
                }
            }

            return result;
        }

        /// <summary>
        /// 使用CA用户提供的证书对字符串进行加密, 并返回加密结果
        /// </summary>
        /// <param name="text"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static string EncryptByCert(string text, ref string msg)
        {
            // Encrypts text locally with the certificate obtained by a QR scan. On cancellation or
            // an encryption error it returns an empty string with msg set.
            CleanCaches();
            string EncryptRreturn = string.Empty;
            bool ret = false;
            QRBaseForm form = new GALMEVAN.frmQRCodeEncrypt("");
            ret = DialogResult.OK == form.ShowDialog();
            if (form.LastException != null) throw form.LastException;
            if (!ret)
            {
                msg = "已取消操作，未扫码二维码";
                return EncryptRreturn;
            }
            try
            {
                // The algorithm code set by the encrypt scan picks the CMS implementation, and
                // both use _EncryptPubKey from the same scan. Any other code leaves the result
                // empty and msg unchanged.
                if (_algorithmType == "00")
                {
                    //SM2加密
                    EncryptRreturn = EncryptionGM.CmsEncrypt(text, _EncryptPubKey);
                }
                else if (_algorithmType == "01")
                {
                    //RSA加密
                    EncryptRreturn = EncryptionRSA.CmsEncrypt(text, _EncryptPubKey);
                }
            }
            catch (Exception ex)
            {
                // Encryption errors are reported through msg instead of being thrown.
                msg = "加密失败！" + ex.Message;
            }
            return EncryptRreturn;
        } 


        /// <summary>
        /// Recovers a decrypted key. After a decrypt QR scan it uploads one key envelope built from
        /// the arguments, then queries the decryption result for the same tid. It returns the key
        /// on status "0". In every other case it returns an empty string, with msg set for
        /// cancellation, a missing argument, a failed decryption or a pending one.
        /// </summary>
        public static string DecryptFile(string source, string dest, string idCardHash, string userType, string caOrgType, string orgCode, string encryptionCertSn, string encryptionKey, string publicKeyAlgorithm, ref string msg)
        {
            string DecryptRreturn = string.Empty;
            CleanCaches();
            bool ret = false;
            // idCardHash, userType and orgCode are passed to the decrypt form; the remaining key
            // arguments go into the envelope below.
            QRBaseForm form = new frmQRCodeDecrypt(idCardHash,userType,orgCode);
            ret = DialogResult.OK == form.ShowDialog();
            if (form.LastException != null) throw form.LastException;
            if (!ret)
            {
                msg = "已取消操作，未扫码二维码";
                return DecryptRreturn;
            }

            //获取POST加签前数据
            PostOn_DecryptInfo getDecryptData = new PostOn_DecryptInfo();
            // _tid and _AccessToken were filled by the decrypt branch of PollingQrStatus during
            // the scan.
            getDecryptData.tid = _tid;
            getDecryptData.accessToken = _AccessToken;
            getDecryptData.encryptedKeyDataEnvelopeList = new List<EncryptedKeyData>() { };
            EncryptedKeyData getEncryptedKeyData = new EncryptedKeyData();
            // Each envelope gets a fresh lower-case GUID as its id.
            getEncryptedKeyData.encryptedKeyDataEnvelopeId = Guid.NewGuid().ToString().ToLower();
            // The arguments are checked only after the scan, so a missing one still costs the user
            // a scan. The first empty one sets msg and returns an empty string.
            if (string.IsNullOrEmpty(caOrgType)) { msg = "机构编码为空，解密失败！"; return DecryptRreturn; }
            getEncryptedKeyData.caOrgCode = caOrgType;
            if (string.IsNullOrEmpty(encryptionCertSn)) { msg = "加密证书序列号为空，解密失败！"; return DecryptRreturn; }
            getEncryptedKeyData.encryptionCertSn = encryptionCertSn;
            if (string.IsNullOrEmpty(encryptionKey)) { msg = "数字信封为空，解密失败！"; return DecryptRreturn; }
            getEncryptedKeyData.encryptionKey = encryptionKey;
            if (string.IsNullOrEmpty(publicKeyAlgorithm)) { msg = "加密公钥算法为空，解密失败！"; return DecryptRreturn; }
            getEncryptedKeyData.publicKeyAlgorithm = publicKeyAlgorithm;
            getDecryptData.encryptedKeyDataEnvelopeList.Add(getEncryptedKeyData);
            // The request object is serialized to JSON and sent as businessData, so it becomes
            // part of the signed string.
            var postKeyData = Newtonsoft.Json.JsonConvert.SerializeObject(getDecryptData);
            GEB7Logger.Debug(string.Format("中招协扫码解密UrlEncode前数据：{0}", serviceIni.serviceUrl));
            //获取解密信息
            PostParam postParam = new PostParam();
            postParam.serviceIni = serviceIni;
            postParam.nonce = Guid.NewGuid().ToString().ToLower();
            postParam.timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString();

            postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
            postParam.serviceCode = "messageDecrypt";
            postParam.featureCode = "uploadEncryptedKeyDataEnvelope";
            postParam.businessData = postKeyData;
            postParam.signature = postParam.getSignature().ToLower();
            //注意格式文档需要的返回数据
            //所以先创建新对象，留值不返回
            PostReturn_EncryptionStrTo getEncryption = HtmlRequstHelper.HtmlRequestForEncryptionStrToDynamic(postParam);
            // A null upload response returns empty without setting msg. A code other than 200
            // falls through to the same empty result.
            if (getEncryption != null)
            {
                if (getEncryption.code == 200)
                {
                    // The PostParam is cleared and rebuilt with a new nonce, timestamp and
                    // signature for the result query.
                    postParam.clearData();
                    //查询有无解密
                    postParam.serviceIni = serviceIni;
                    postParam.nonce = Guid.NewGuid().ToString().ToLower();
                    postParam.timestamp = ConvertDataTimeToLong(DateTime.Now.AddMinutes(5)).ToString();

                    postParam.authorization = postParam.getAuthorization(serviceIni.clientId, serviceIni.clientSecret);
                    postParam.serviceCode = "messageDecrypt";
                    postParam.featureCode = "getDecryptedData";
                    postParam.businessData = postParam.getBusinessData("tid", _tid);
                    postParam.signature = postParam.getSignature().ToLower();
                    PostReturn_GetDecryptInfo getDecrypt = HtmlRequstHelper.HtmlRequestForGetDecryptInfoDynamic(postParam);
                    if (getDecrypt != null)
                    {
                        if (getDecrypt.code == 200)
                        {
                            // Entries are examined in order. The first "-1" or "0" ends the
                            // method, while a "1" only sets msg and moves on, so a later entry can
                            // still succeed. If no entry resolves, the empty string is returned
                            // with the last message.
                            foreach (var data in getDecrypt.data)
                            {
                                //解密状态值： 0=解密成功（解密成功可返回解密密钥）、
                                // 1=解密中（尚未处理，暂时不用返回解密密钥，间隔一段时间主动查询解密状态值）、
                                // -1=解密异常（提示异常原因，可能是由于解密用户与加密用户不一致等原因造成）
                                if (data.decryptStatus == "-1")
                                {
                                    msg = "解密失败，请确保解密使用的账号和加密的一致";
                                    return DecryptRreturn;
                                }
                                else if (data.decryptStatus == "0")
                                {
                                    DecryptRreturn = data.decryptedKey;
                                    return DecryptRreturn;
                                }
                                else if (data.decryptStatus == "1")
                                {
                                    msg = "解密尚未完成，请稍后重新解密";
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                return DecryptRreturn;
            }
            return DecryptRreturn;
        }


        /// <summary>
        /// 根据Oid获取签名证书扩展域、序列号
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static string GetCertExtensionByOid(ref string msg)
        {
            // Returns the signature serial number cached by the last scan; msg is not touched.
            return _SignSerialNum;
        }

        /// <summary>
        /// 获取使用者标识 签名或加密使用者
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetKeySerial(string type)
        {
            // "1" selects the signature serial number. Any other value, including null, selects
            // the encryption one.
            if (type == "1")
            {
                return _SignSerialNum;
            }
            return _EncryptSerialNum;
        }

        /// <summary>
        /// 获取使用者证书
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetUserCertificateB64Cer(string type)
        {
            // "1" selects the signature certificate. Any other value, including null, selects the
            // encryption certificate.
            if (type == "1")
            {
                return _SignPubKey;
            }
            return _EncryptPubKey;
        }
    }
}
