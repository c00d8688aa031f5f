/*
 * Produces 255×255 QR code bitmaps, either by encoding text with ZXing or by decoding a
 * Base64-encoded image.
 */
using System;
using System.Drawing;
using ZXing;
using ZXing.QrCode;
using System.IO;
using ZXing.Common;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    /// <summary>
    /// 二维码帮助类
    /// </summary>
    public class QRHelper
    {
        /// <summary>
        /// 创建二维码图片(扫码登录时生成二维码图片)
        /// </summary>
        /// <param name="qrcode"></param>
        public static Bitmap MakeQRCode(string qrcode)
        {
            //ZXing 实现二维码生成  
            BarcodeWriter barcodeWriter = new BarcodeWriter();
            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            // Text is encoded as UTF-8 with ECI disabled, and margin 0 requests no quiet zone
            // around the modules.
            EncodingOptions opts = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",  //设置字符编码  
                Width = 255,            //设置图片的宽度
                Height = 255,            //设置图片的高度 
                Margin = 0,             //设置二维码的边距，单位不是固定像素  
            };
            barcodeWriter.Options = opts;
            return barcodeWriter.Write(qrcode);
        }

        /// <summary>
        /// Base64转图片
        /// </summary>
        /// <param name="qrCodeImageBase64"></param>
        public static Bitmap Base64StringToImage(string qrCodeImageBase64)
        {
            // Invalid Base64 throws a FormatException. The decoded bytes must be an image format
            // GDI+ can read, and the result is redrawn at 255×255 whatever the source size.
            byte[] arr = Convert.FromBase64String(qrCodeImageBase64);
            MemoryStream ms = new MemoryStream(arr);
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
            return new Bitmap(image, 255, 255);
        }
    }
}
