namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    /// <summary>
    /// 扫码解密: the decryption QR code for the certificate holder given by the ID-card hash, user type and
    /// organisation code (CryptoHelper_GALMEVAN then holds the access token).
    /// </summary>
    public class frmQRCodeDecrypt : frmQRCode
    {
        private readonly string idCardHash;
        private readonly string userType;
        private readonly string orgCode;

        public frmQRCodeDecrypt(string idCardHash, string userType, string orgCode) : base("请使用手机扫码解密")
        {
            this.idCardHash = idCardHash;
            this.userType = userType;
            this.orgCode = orgCode;
        }

        protected override PostReturn_QrCodeInfo ApplyQrCode()
        {
            return CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.解密, "", idCardHash, userType, orgCode);
        }
    }
}
