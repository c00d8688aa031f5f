/*
 * Wraps Aspose.Words to turn Word files and images into PDF, to check a Word file for an
 * encryption marker or write protection, and to print it through a print dialog. Every method that
 * opens an existing Word file calls InitAsposeWordEnv first, so the license is applied again on
 * each call and the methods need no particular call order. The two check methods swallow load
 * errors and report true. The conversion and print methods let Aspose exceptions reach the caller.
 */
using System;
using Aspose.Words;
using System.IO;
using Aspose.Words.Saving;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace DALMELIO.Framework {
    public static class AsposeWordsHepler {
        #region  Aspose.Words

        /// <summary>
        /// Reads the license file from the Lib folder under ServiceManager.ExesRoot; the License
        /// object itself is not kept.
        /// </summary>
        public static void InitAsposeWordEnv() {
            License license = new License();
            license.SetLicense(Path.Combine(ServiceManager.ExesRoot, "Lib", "Aspose.Words.NET.lic"));
        }

        /// <summary>
        /// Word转Pdf
        /// </summary>
        /// <param name="wordFilePath"></param>
        public static void Convert_WordDocument_to_PDF(string wordFilePath, string outPdfFilePath) {
            InitAsposeWordEnv();

            //Aspose.Word加载文档
            Aspose.Words.Document doc = new Aspose.Words.Document(wordFilePath);

            //生成PDF的参数设置
            PdfSaveOptions saveOptions = new PdfSaveOptions();
            // Only the PDF version is set here; every other save option keeps its default.
            saveOptions.Compliance = PdfCompliance.Pdf15;

            //生成PDF文档
            doc.Save(outPdfFilePath, saveOptions);
        }

        /// <summary>
        /// Each frame of the image becomes its own page, sized to that frame. Save picks the output
        /// format from the extension of outputFileName.
        /// </summary>
        public static void ConvertImageToPdf(string inputFileName, string outputFileName) {
            // Create a blank document.
            Aspose.Words.Document doc = new Aspose.Words.Document();
            // Use DocumentBuilder to insert the image.
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);

            using (System.Drawing.Image image = System.Drawing.Image.FromFile(inputFileName)) {
                // Frames are counted along the first dimension the image reports. A plain
                // single-frame image gives a count of 1, so the loop runs once and inserts no
                // section break.
                System.Drawing.Imaging.FrameDimension frameDim = new System.Drawing.Imaging.FrameDimension(image.FrameDimensionsList[0]);
                int frameCount = image.GetFrameCount(frameDim);

                // Insert all frames to the document.
                for (int frameIdx = 0; frameIdx < frameCount; frameIdx++) {
                    // Skip to the next frame to move to the next page on each iteration.
                    if (frameIdx != 0)
                        builder.InsertBreak(Aspose.Words.BreakType.SectionBreakNewPage);

                    // Select active frame.
                    image.SelectActiveFrame(frameDim, frameIdx);

                    // Always configure PageSetup to match your image size.
                    Aspose.Words.PageSetup pageSetup = builder.PageSetup;
                    // Page size comes from pixels and DPI: 1200 px at 300 dpi gives 1200 * 72 /
                    // 300 = 288 points. The image is inserted at the page origin with the page's
                    // own size, so it fills the page exactly.
                    pageSetup.PageWidth = Aspose.Words.ConvertUtil.PixelToPoint(image.Width, image.HorizontalResolution);
                    pageSetup.PageHeight = Aspose.Words.ConvertUtil.PixelToPoint(image.Height, image.VerticalResolution);

                    // Insert the image into document.
                    builder.InsertImage(image,
                                        Aspose.Words.Drawing.RelativeHorizontalPosition.Page, 0,
                                        Aspose.Words.Drawing.RelativeVerticalPosition.Page, 0,
                                        pageSetup.PageWidth, pageSetup.PageHeight,
                                        Aspose.Words.Drawing.WrapType.None);
                }
            }
            doc.Save(outputFileName);
        }

        /// <summary>
        /// 判断word是否是加密文档
        /// </summary>
        /// <param name="wordFilePath"></param>
        /// <returns></returns>
        public static bool IsEncrypt(string wordFilePath) {
            InitAsposeWordEnv();

            bool isEncrypt = false;

            // The result is true when the document text begins with the fixed marker sentence. Any
            // exception while loading or reading the text also yields true, so a missing or
            // unreadable file is reported as encrypted.
            try {
                Aspose.Words.Document doc = new Aspose.Words.Document(wordFilePath);

                //判断该文档是否是加密的文档，加密的文档只能使用WPS打开
                if (doc.GetText().StartsWith(" 此文件仅WPS能打开，操作当前文件会造成文件损坏")) {
                    isEncrypt = true;
                }
            } catch (Exception) {
                isEncrypt = true;
            }

            return isEncrypt;
        }

        /// <summary>
        /// 判断Word文档是否有写保护
        /// </summary>
        /// <param name="docFilePath"></param>
        /// <returns></returns>
        public static bool IsWriteProtected(string docFilePath) {
            InitAsposeWordEnv();

            bool res = false;

            // As with IsEncrypt, a file that cannot be opened is reported as write-protected.
            try {
                Aspose.Words.Document doc = new Aspose.Words.Document(docFilePath);
                res = doc.WriteProtection.IsWriteProtected;
            } catch (Exception) {
                res = true;
            }

            return res;
        }

        public static void Print_WordDocument(string wordFilePath) {
            InitAsposeWordEnv();

            // The file is loaded before the dialog opens, so a bad path throws before the user
            // sees any dialog.
            Aspose.Words.Document doc = new Aspose.Words.Document(wordFilePath);

            PrintDialog pd = new PrintDialog();

            // Cancelling or closing the dialog returns without printing.
            if (pd.ShowDialog() != DialogResult.OK) return;//打开打印对话框 
            PrinterSettings ps = pd.PrinterSettings;

            // The print job is named after the file: C:\docs\Report.docx prints as Report.
            string docName = Path.GetFileNameWithoutExtension(wordFilePath);
            doc.Print(ps, docName);//第一个参数为打印设置，第二个为打印文件名 
        }

        #endregion
    }
}
