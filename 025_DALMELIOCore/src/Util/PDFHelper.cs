using iTextSharp.text.pdf;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// PDF checks the GEB7 plug-ins make before importing a file (iTextSharp).
    /// </summary>
    public static class PDFHelper
    {
        /// <summary>
        /// True when the PDF carries a digital signature (a signed signature field), as an e-seal leaves.
        /// </summary>
        public static bool isSignature(string file)
        {
            var reader = new PdfReader(file);
            try
            {
                return reader.AcroFields.GetSignatureNames().Count > 0;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
