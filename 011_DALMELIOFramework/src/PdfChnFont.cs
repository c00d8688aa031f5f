/*
 * Finds a TrueType font file in the executing assembly's directory and builds font objects from it
 * for both iTextSharp and iText 7. Each font uses Identity-H encoding and is not embedded.
 */
using System.Reflection;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO;

namespace DALMELIO.Framework
{
    public class PdfChnFont
    {
        public static string GetBinaryPath()
        {
            string path = Assembly.GetExecutingAssembly().CodeBase;
            int start = 8;
            int end = path.LastIndexOf("/");
            // Drops the first eight characters of the CodeBase URI and everything from its last
            // '/' onward, which leaves the directory part.
            path = path.Substring(start, end - start);
            return path;
        }
        public static string GetChnFontPath()
        {
            return Path.Combine(GetBinaryPath(), "simsun.ttf");
        }

        public static Font GetChnFont(float fontSize, int fontStyle, BaseColor fontColor)
        {
            string FONT = Path.Combine(GetBinaryPath(), "simsun.ttf");

            // Each call creates a new BaseFont from the file rather than reusing an earlier one.
            BaseFont baseFont = BaseFont.CreateFont(FONT, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
            return new Font(baseFont, fontSize, fontStyle, fontColor);
        }

        public static iTextSharp.text.pdf.BaseFont GetiTextPdfBaseFont()
        {
            string FONT = Path.Combine(GetBinaryPath(), "simsun.ttf");
            return iTextSharp.text.pdf.BaseFont.CreateFont(FONT, iTextSharp.text.pdf.BaseFont.IDENTITY_H, iTextSharp.text.pdf.BaseFont.NOT_EMBEDDED);
        }

        public static Font GetChnFont()
        {
            string FONT = Path.Combine(GetBinaryPath(), "simsun.ttf");

            BaseFont baseFont = BaseFont.CreateFont(FONT, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
            return new Font(baseFont);
        }

        public static iText.Kernel.Font.PdfFont GetChnFontForItext7()
        {
            string FONT = Path.Combine(GetBinaryPath(), "simsun.ttf");

            // The false argument tells iText 7 not to embed the font, as the iTextSharp methods
            // do.
            return iText.Kernel.Font.PdfFontFactory.CreateFont(FONT, iText.IO.Font.PdfEncodings.IDENTITY_H, false);
        }
    }
}
