// Stand-in for the wkhtmltopdf renderer that 011's and 029's HtmlHelper.ChangeHtml2PDF start as
// `wkhtmltopdf [options] <html file or file:/// url> <pdf file>` and wait for. It lays out no page: it writes a PDF of
// the HTML file's text (head, scripts, styles and comments dropped, one paragraph per block element, entities
// decoded) through iTextSharp.LGPLv2.Core. The options are taken and ignored. The text is set in simsun.ttf beside
// this program, the font the project's own PDF code takes (011 PdfChnFont); without that file in the built-in
// Chinese font STSong-Light, which is not embedded, so the PDF reader shows the text in a Chinese font of its own.
// Exit code 0 when the PDF is written, 1 otherwise (no PDF is left then). Mono starts a path with backslashes (011's
// Document\Html\Browser\HtmlToPDF) from the folders it names but keeps the backslashes in this program's application
// base, so the libraries and the font beside it are looked up in the folder the path names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace WkHtmlToPdf
{
    public static class Program
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.Replace('\\', Path.DirectorySeparatorChar);

        public static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var dll = Path.Combine(Folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(dll) ? Assembly.LoadFrom(dll) : null;
            };
            if (args.Length < 2 || args[args.Length - 2].StartsWith("-") || args[args.Length - 1].StartsWith("-"))
            {
                Console.Error.WriteLine("usage: wkhtmltopdf [options] <html file> <pdf file>");
                return 1;
            }
            var input = args[args.Length - 2];
            var output = args[args.Length - 1];
            try
            {
                var html = input.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(input).LocalPath : input;
                WritePdf(TextOf(File.ReadAllText(html)), output);
                return 0;
            }
            catch (Exception ex)
            {
                if (File.Exists(output)) File.Delete(output);
                Console.Error.WriteLine("Error: " + input + ": " + ex.Message);
                return 1;
            }
        }

        /// <summary>The lines of text the page shows: one per block element, blank ones left out.</summary>
        static List<string> TextOf(string html)
        {
            html = Regex.Replace(html, @"<!--.*?-->|<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</?(p|div|br|tr|li|h[1-6]|table|ul|ol|section|header|footer)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</t[dh]\s*>", " ", RegexOptions.IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, @"<[^>]*>", ""));
            return html.Split('\n').Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0).ToList();
        }

        static void WritePdf(List<string> lines, string output)
        {
            var simsun = Path.Combine(Folder, "simsun.ttf");
            var font = new Font(File.Exists(simsun)
                ? BaseFont.CreateFont(simsun, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED)
                : BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", BaseFont.NOT_EMBEDDED), 10.5f);
            using (var stream = new FileStream(output, FileMode.Create))
            {
                var document = new Document(PageSize.A4);
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                foreach (var line in lines) document.Add(new Paragraph(line, font));
                writer.PageEmpty = false;
                document.Close();
            }
        }
    }
}
