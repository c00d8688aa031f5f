using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using iTextSharp.text.pdf;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // 签章 (006/001 ConvertFilesHelper): the node PDFs are merged into one file, then PDFHelper.AddWordWatermark2PDF
    // stamps the fingerprint and the header (WatermarkAndPageNumberEventHandler). 签章's own merge call,
    // PDFHelper.MergePdfFilesInsertFileName, copies its result through GFileHelper, which Mono cannot load (it logs
    // through ServiceManager); the merge here is iText7's with page numbers (PDFHelperOfIText7). PdfChnFont takes
    // simsun.ttf beside DALMELIO.Framework.dll: the framework is run here from the run folder the build lays out
    // (bin/DALMELIO/app/7.8.x), with the CJK font the build puts there.
    public class PdfMergeTests
    {
        static readonly string AppFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "DALMELIO", "app", "7.8.x"));

        static void MakePdf(string file, string text, BaseFont font)
        {
            var doc = new iTextSharp.text.Document();
            PdfWriter.GetInstance(doc, new FileStream(file, FileMode.Create));
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph(text, new iTextSharp.text.Font(font, 12)));
            doc.Close();
        }

        [Fact]
        public void SectionPdfsAreMergedAndStampedWithTheFingerprintInTheLaidOutFont()
        {
            var font = Path.Combine(AppFolder, "simsun.ttf");
            Assert.True(File.Exists(font), font + " is not laid out");
            // A second copy of the framework, loaded from the laid-out folder: PdfChnFont looks beside it.
            var framework = Assembly.LoadFile(Path.Combine(AppFolder, "DALMELIO.Framework.dll"));
            var outlineType = framework.GetType("DALMELIO.Framework.Outline");
            using (var dir = new TempDir())
            {
                var chinese = BaseFont.CreateFont(font, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                var outlines = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(outlineType));
                foreach (var part in new[] { "第一章 投标函", "第二章 报价" })
                {
                    var file = dir.File(part + ".pdf");
                    MakePdf(file, part, chinese);
                    var outline = Activator.CreateInstance(outlineType);
                    outlineType.GetProperty("title").SetValue(outline, part);
                    outlineType.GetProperty("target").SetValue(outline, file);
                    outlines.Add(outline);
                }
                var merged = dir.File("merged.pdf");
                var output = dir.File("out.pdf");
                // The fingerprint 签章 stamps (006 ConvertFilesHelper): a GUID and a timestamp.
                var fingerprint = Guid.NewGuid().ToString("N") + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // PdfChnFont builds a Windows-style path from the CodeBase (drive letter first), which on Linux is
                // relative to the root folder.
                var cwd = Environment.CurrentDirectory;
                try
                {
                    Environment.CurrentDirectory = "/";
                    framework.GetType("DALMELIO.Framework.PDFHelperOfIText7").GetMethod("MergePdfFilesWithPageNumber").Invoke(null, new object[] { merged, outlines });
                    framework.GetType("DALMELIO.Framework.PDFHelper").GetMethod("AddWordWatermark2PDF").Invoke(null, new object[] { merged, output, fingerprint });
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }

                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(output))
                {
                    Assert.Equal(2, pdf.NumberOfPages);
                    // A font without Latin glyphs leaves the fingerprint and the header's Latin part empty.
                    foreach (var page in pdf.GetPages())
                    {
                        var text = page.Text;
                        Assert.Contains(fingerprint, text);
                        Assert.Contains("@Quality In Every Page", text);
                        Assert.Contains(page.Number == 1 ? "投标函" : "报价", text);
                    }
                }
            }
        }

        /// <summary>InsertCatalogToPDF puts a catalog page first that lists the bookmarks leading to a page; one that opens a link has no page.</summary>
        [Fact]
        public void CatalogListsTheBookmarksThatLeadToAPage()
        {
            var framework = Assembly.LoadFile(Path.Combine(AppFolder, "DALMELIO.Framework.dll"));
            using (var dir = new TempDir())
            {
                // Its work files go beside the file's folder, joined with a backslash, so the file is one folder down.
                var file = dir.File(Path.Combine("work", "bid.pdf"));
                using (var stream = new FileStream(file, FileMode.Create))
                {
                    var doc = new iTextSharp.text.Document();
                    var writer = PdfWriter.GetInstance(doc, stream);
                    doc.Open();
                    doc.Add(new iTextSharp.text.Paragraph("Bid letter"));
                    new PdfOutline(writer.RootOutline, PdfAction.GotoLocalPage(1, new PdfDestination(PdfDestination.FIT), writer), "Letter");
                    new PdfOutline(writer.RootOutline, new PdfAction("http://localhost/"), "Website");
                    doc.Close();
                }
                var cwd = Environment.CurrentDirectory;
                try
                {
                    Environment.CurrentDirectory = "/";
                    framework.GetType("DALMELIO.Framework.PDFHelperOfIText7").GetMethod("InsertCatalogToPDF").Invoke(null, new object[] { file });
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }

                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(file))
                {
                    Assert.Equal(2, pdf.NumberOfPages);
                    Assert.Contains("Letter", pdf.GetPage(1).Text);
                    Assert.DoesNotContain("Website", pdf.GetPage(1).Text);
                }
            }
        }
    }
}
