using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public partial class SecurityService
    {
        /// <summary>
        /// 查询二维码状态: asks the CA cloud service whether the current QR code has been scanned. Once it has, the
        /// transaction (uuid, token, user) and the user's certificate details are kept and _QrStatus is set.
        /// </summary>
        public void PollingQrStatus()
        {
            string getDataUrl = URL + "/app/user-scan-join/getQrcodeStatus";
            string data = @"{""qrCode"":""" + _QRCODE + @""",""qrCodeType"":""" + (int)_QRCodeType + @"""}";
            string resultData = HtmlRequstHelper.PostUrl(getDataUrl, data, "");
            dynamic jObj = JsonConvert.DeserializeObject<JObject>(resultData);
            if (Convert.ToInt32(jObj.code) != 0 || jObj.data == null)
            {
                _QrStatus = false;
                return;
            }
            dynamic d = jObj.data;
            // Status "1" means scanned and confirmed on the phone; anything else keeps polling.
            if (Convert.ToString(d.status) != "1")
            {
                _QrStatus = false;
                return;
            }
            _UUID = Convert.ToString(d.uuid);
            _Token = Convert.ToString(d.token);
            _UserId = Convert.ToString(d.userId);
            _CAUserId = Convert.ToString(d.caUserId);
            _CAName = Convert.ToString(d.caName);
            _legalCode = Convert.ToString(d.legalCode);
            _SignCert = Convert.ToString(d.signCert);
            _EncryptCert = Convert.ToString(d.encryptCert);
            _SignPubKey = Convert.ToString(d.signPubKey);
            _EncryptPubKey = Convert.ToString(d.encryptPubKey);
            _SignSerialNum = Convert.ToString(d.signSerialNum);
            _EncryptSerialNum = Convert.ToString(d.encryptSerialNum);
            _CertAlgorithmType = Convert.ToString(d.certAlgorithmType);
            _QrStatus = true;
        }
    }
}
