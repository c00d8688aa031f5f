using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using System.Text;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // A4 签章: the node PDFs are merged into one file with the watermark and page numbers (PDFHelperOfIText7 and
    // WatermarkAndPageNumberEventHandler). PdfChnFont takes simsun.ttf beside the framework dll; DejaVu Sans
    // (Debian fonts-dejavu-core) stands in for it here.
    public class PdfMergeTests
    {
        const string SystemFont = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        static void MakePdf(string file, string text)
        {
            var doc = new iTextSharp.text.Document();
            PdfWriter.GetInstance(doc, new FileStream(file, FileMode.Create));
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph(text));
            doc.Close();
        }

        [Fact]
        public void MergeAddsWatermarkAndPageNumbers()
        {
            var fontPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PDFHelperOfIText7).Assembly.CodeBase).LocalPath), "simsun.ttf");
            if (!File.Exists(fontPath)) File.Copy(SystemFont, fontPath);
            // PdfChnFont builds a Windows-style path from the CodeBase (drive letter first), which on Linux is relative
            // to the root folder.
            var cwd = Environment.CurrentDirectory;
            using (var dir = new TempDir())
            {
                var a = dir.File("a.pdf");
                var b = dir.File("b.pdf");
                MakePdf(a, "first file");
                MakePdf(b, "second file");
                var output = dir.File("out.pdf");
                try
                {
                    Environment.CurrentDirectory = "/";
                    PDFHelperOfIText7.MergePdfFilesWithWatermarkAndPageNumber(output, new List<Outline>
                    {
                        new Outline { title = "A", target = a },
                        new Outline { title = "B", target = b },
                    }, "WATERMARK-X");
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }

                var reader = new PdfReader(output);
                try
                {
                    Assert.Equal(2, reader.NumberOfPages);
                    // Page 2 keeps its text and gets the marks drawn under it: the 7pt header and page number and the
                    // 18pt watermark.
                    var page2 = Encoding.ASCII.GetString(reader.GetPageContent(2));
                    Assert.Contains("second file", page2);
                    Assert.Contains(" 7 Tf", page2);
                    Assert.Contains(" 18 Tf", page2);
                    Assert.True(page2.IndexOf(" 18 Tf") < page2.IndexOf("second file"));
                    Assert.Contains("first file", Encoding.ASCII.GetString(reader.GetPageContent(1)));
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }
}
