using System;
using System.IO;
using System.Reflection;
using iTextSharp.text.pdf;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // 签章 and preview of an HTML section: HtmlHelper.SaveHtmlToPDF hands the page to ChangeHtml2PDF, which starts
    // <app>\Document\Html\Browser\HtmlToPDF\x86\wkhtmltopdf.exe and waits for the PDF. (SaveHtmlToPDF itself needs a
    // page model, whose poller logs through ServiceManager, which Mono cannot load, so ChangeHtml2PDF is called here.)
    public class HtmlToPdfTests
    {
        [Fact]
        public void HtmlSectionIsWrittenToPdfByTheProgramBesideTheApp()
        {
            // The program and its libraries are laid out as the build lays them out (Mono finds the program through
            // the backslashes of the path the code joins).
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var tool = Path.Combine(bin, "Document", "Html", "Browser", "HtmlToPDF", "x86");
            Directory.CreateDirectory(tool);
            foreach (var file in new[] { "wkhtmltopdf.exe", "iTextSharp.LGPLv2.Core.dll", "BouncyCastle.Cryptography.dll" })
                File.Copy(Path.Combine(bin, file), Path.Combine(tool, file), true);

            using (var dir = new TempDir())
            {
                var html = dir.File("开标一览表.html", "<html><head><script>var a = 1;</script></head><body><h1>开标一览表</h1><p>Total 100</p></body></html>");
                var pdf = dir.File("开标一览表.html.pdf");
                typeof(HtmlHelper).GetMethod("ChangeHtml2PDF", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { html, pdf });

                var reader = new PdfReader(pdf);
                try
                {
                    Assert.Equal(1, reader.NumberOfPages);
                    var latin1 = System.Text.Encoding.GetEncoding(28591);
                    var content = latin1.GetString(reader.GetPageContent(1));
                    Assert.Contains(latin1.GetString(System.Text.Encoding.BigEndianUnicode.GetBytes("Total 100")), content);
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }
}
