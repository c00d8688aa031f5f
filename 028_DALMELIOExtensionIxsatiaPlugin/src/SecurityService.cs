/*
 * Requests a QR code from a remote HTTP service, checks its status, and closes the trade, keeping
 * the session's data in this object's properties. The constructor fixes the business type, and
 * ApplyQrCode sends it with every QR request. ApplyQrCode resets the caches, posts a JSON body and
 * reads the reply's code and data fields, either returning a QrCodeInfo or throwing. QueryQrStatus
 * relies on PollingQrStatus updating _QrStatus. Close posts the current _UUID, _UserId and status
 * using _Token, and then resets the caches whether or not the post worked.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public partial class SecurityService
    {
        const string appId = "YOUR_APP_ID";
        const string appKey = "YOUR_APP_KEY";

        /// <summary>
        /// 窗口句柄，用于接收消息通知
        /// </summary>
        public IntPtr ParentHandle { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string _UUID { get; set; }

        /// <summary>
        /// 二维码信息
        /// </summary>
        public string _QRCODE { get; set; }

        /// <summary>
        /// 认证凭证，整个交易流程中的凭证
        /// </summary>
        public string _Token { get; set; }

        public string AppNoId { get; set; }

        public string CompanyId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string _UserId { get; set; }

        /// <summary>
        /// 统一社会信用代码
        /// </summary>
        public string _legalCode { get; set; }

        /// <summary>
        /// 平台编码
        /// </summary>
        public string _PlatformId { get; set; }
        /// <summary>
        /// CA厂商名称
        /// </summary>
        public string _CAName { get; set; }
        /// <summary>
        /// 加密证书
        /// </summary>
        public string _EncryptCert { get; set; }

        /// <summary>
        /// 签名证书
        /// </summary>
        public string _SignCert { get; set; }

        /// <summary>
        /// 加密公钥
        /// </summary>
        public string _EncryptPubKey { get; set; }

        /// <summary>
        /// 签名公钥
        /// </summary>
        public string _SignPubKey { get; set; }
        /// <summary>
        /// 证书算法类型 SM2(国密)/RSA(国际)
        /// </summary>
        public string _CertAlgorithmType { get; set; }
        /// <summary>
        /// 开放平台的用户Id
        /// </summary>
        public string _OpenId { get; set; }

        /// <summary>
        /// 签名证书的序列号
        /// </summary>
        public string _SignSerialNum { get; set; }

        /// <summary>
        /// 加密证书的序列号
        /// </summary>
        public string _EncryptSerialNum { get; set; }

        /// <summary>
        /// 签名结果
        /// </summary>
        public string _SignResult { get; set; }

        /// <summary>
        /// 对称密钥
        /// </summary>
        public string _Secret { get; set; }

        /// <summary>
        /// 查询流程状态的参数
        /// </summary>
        public StatusHelper.QRCodeType _QRCodeType { get; set; }

        /// <summary>
        /// 扫描枪返回结果状态 
        /// </summary>
        public bool _QrStatus { get; set; } = false;

        /// <summary>
        /// 业务类型 
        /// </summary>
        public int _SlnType { get; set; }

        /// <summary>
        /// 用户CA证书里面的ID
        /// </summary>
        public string _CAUserId
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="slnType"></param>
        public SecurityService(int slnType)
        {
            // Kept for the life of the instance and sent as businessType in every ApplyQrCode
            // request.
            _SlnType = slnType;
        }
        public bool InitService()
        {
            return true;
        }
        /// <summary>
        /// 申请二维码
        /// </summary>
        /// <param name="qrCodeType"></param>
        /// <returns></returns>
        public QrCodeInfo ApplyQrCode(StatusHelper.QRCodeType qrCodeType)
        {
            CleanCaches();
            // Assigned after CleanCaches, so the new type is kept whatever that reset clears.
            _QRCodeType = qrCodeType;
            var info = new QrCodeInfo();

            var name = Enum.GetName(typeof(StatusHelper.QRCodeType), qrCodeType);
            // This round trip through the enum name gives the member's numeric value. For a member
            // valued 2, GetName returns its name and Parse returns 2. A value with no defined
            // member makes GetName return null, so Parse throws.
            int value = (int)Enum.Parse(typeof(StatusHelper.QRCodeType), name);

            string getDataUrl = URL + "/app/user-scan-join/getQrcodeContent";

            // The JSON is built by string concatenation, and both numbers are written as quoted
            // strings. For example, type 1 and business type 3 produce
            // "qrCodeType":"1","businessType":"3".
            string data = @"{""appId"":""YOUR_APP_ID"",""appKey"":""YOUR_APP_KEY"",""qrCodeType"":""" + value.ToString() + @""",""businessType"":""" + _SlnType + @"""}";

            // Passes an empty third argument, where Close passes _Token.
            string resultData = HtmlRequstHelper.PostUrl(getDataUrl, data, "");

            // Declared dynamic so that jObj.code and jObj.data resolve to JTokens at run time.
            dynamic jObj = JsonConvert.DeserializeObject<JObject>(resultData);

            if (Convert.ToInt32(jObj.code) == 0)
            {
                // The data token is turned back into text and parsed again, so it must hold a JSON
                // object.
                jObj = JsonConvert.DeserializeObject<JObject>(Convert.ToString(jObj.data));
                info.QRCode = Convert.ToString(jObj.qrCode);
                _QRCODE = Convert.ToString(jObj.qrCode);
                info.PollingInterval = Convert.ToInt32(jObj.pollingTime);
                // The expiry is not read from the reply. It is always local time plus 300 seconds,
                // which is five minutes.
                info.ExpireTime = DateTime.Now.AddSeconds(300);

                return info;
            }
            else if (Convert.ToInt32(jObj.code) == -1)
            {
                // Codes -1, -2, 1 and 2 each get their own message, and any other non-zero code
                // reaches the generic exception below.
                throw new Exception("没有权限");
            }
            else if (Convert.ToInt32(jObj.code) == -2)
            {
                throw new Exception("重复请求");
            }
            else if (Convert.ToInt32(jObj.code) == 1)
            {
                throw new Exception("参数错误");
            }
            else if (Convert.ToInt32(jObj.code) == 2)
            {
                throw new Exception("服务错误");
            }
            throw new Exception("未定义错误类型");

        }
        /// <summary>
        /// 查询二维码状态
        /// </summary>
        /// <returns></returns>
        public bool QueryQrStatus()
        {
            // Returns whatever _QrStatus holds after polling, which is false until something sets
            // it.
            PollingQrStatus(); return _QrStatus;
        }
        /// <summary>
        /// 结束交易
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool Close(bool status)
        {
            var result = false;
            // The true or false outcome is sent as the string "1" or "0".
            string st = status ? "1" : "0";

            try
            {
                ////状态上传接口
                string getDataUrl = URL + "/app/trade/finishTradeChannel";

                //流水号，用户ID，状态
                string data = @"{""uuid"":""" + _UUID + @""",""userId"":""" + _UserId + @""",""status"":""" + st + @"""}";

                // The response body is never inspected. The result becomes true as soon as PostUrl
                // returns without throwing.
                string resultData = HtmlRequstHelper.PostUrl(getDataUrl, data, _Token);

                result = true;

                CleanCaches();
            }
            catch
            {

                // Any exception from the post or from the cache reset is swallowed. The cache
                // reset still runs here, and Close returns false instead of throwing.
                CleanCaches();
                result = false;
            }
            return result;

        }


    }
}
