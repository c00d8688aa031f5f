using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using iTextSharp.text.pdf;
using System.Text;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // A4 签章: the node PDFs are merged into one file (PDFHelperOfIText7, page numbers through
    // WatermarkAndPageNumberEventHandler), then PDFHelper.AddWordWatermark2PDF draws the watermark. PdfChnFont takes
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

        // The code points that the page's fonts map glyphs back to: a character the font has no glyph for is dropped.
        static string MappedCharacters(PdfReader reader, int page)
        {
            var mapped = new StringBuilder();
            var fonts = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Font);
            foreach (var key in fonts.Keys)
            {
                var toUnicode = PdfReader.GetPdfObject(fonts.GetAsDict(key).Get(PdfName.Tounicode)) as PrStream;
                if (toUnicode != null) mapped.Append(Encoding.ASCII.GetString(PdfReader.GetStreamBytes(toUnicode)));
            }
            return mapped.ToString();
        }

        [Fact]
        public void ChinesePdfsAreMergedAndWatermarkedWithTheLaidOutFont()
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
                // PdfChnFont builds a Windows-style path from the CodeBase (drive letter first), which on Linux is
                // relative to the root folder.
                var cwd = Environment.CurrentDirectory;
                try
                {
                    Environment.CurrentDirectory = "/";
                    framework.GetType("DALMELIO.Framework.PDFHelperOfIText7").GetMethod("MergePdfFilesWithPageNumber").Invoke(null, new object[] { merged, outlines });
                    framework.GetType("DALMELIO.Framework.PDFHelper").GetMethod("AddWordWatermark2PDF").Invoke(null, new object[] { merged, output, "投标专用水印" });
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }

                var reader = new PdfReader(output);
                try
                {
                    Assert.Equal(2, reader.NumberOfPages);
                    // The watermark and the source text keep their Chinese glyphs.
                    var mapped = MappedCharacters(reader, 2);
                    foreach (var c in "投标专用水印报价")
                        Assert.Contains(((int)c).ToString("x4"), mapped);
                    var page2 = Encoding.ASCII.GetString(reader.GetPageContent(2));
                    Assert.Contains(" 18 Tf", page2);
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }
}
