/*
 * Turns a text string into a QR code bitmap by setting up a ZXing BarcodeWriter with fixed QR
 * options and writing the string through it.
 */
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;


namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// 二维码生成器
    /// 封装ZXing二维码库处理
    /// </summary>
    public class QRHelper
    {
        /// <summary>
        /// 生成QR码
        /// 抽象处理诸如二维码旋转/条码样式等问题
        /// </summary>
        /// <param name="qrcode"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap MakeQRCode(string qrcode)
        {
            var writer = new BarcodeWriter();
            writer.Format = ZXing.BarcodeFormat.QR_CODE;

            // The fixed QR version keeps the symbol's module count the same for every input, and
            // Margin 0 leaves no quiet zone inside the 142x142 image.
            var options = new QrCodeEncodingOptions
            {
                QrVersion = 13,
                Width = 142,
                Height = 142,
                Margin = 0,
                DisableECI = true,
                //设置内容编码
                CharacterSet = "UTF-8"
            };
            writer.Options = options;
            // The caller owns the returned Bitmap and must dispose it.
            return writer.Write(qrcode);
        }
    }
}
