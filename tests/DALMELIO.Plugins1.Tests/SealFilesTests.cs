using System.IO;
using DALMELIO.Core;
using DALMELIO.Signature.WorkPad;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace DALMELIO.Plugins1.Tests
{
    public class SealFilesTests
    {
        /// <summary>
        /// sln.File first creates the folders and an empty file, which the FileStream then
        /// overwrites. The page size marks which source file each output page came from.
        /// </summary>
        static void Pdf(Solution sln, string name, Rectangle size, int pages)
        {
            var path = sln.File(name, "");
            var doc = new Document(size);
            PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.Open();
            for (int i = 0; i < pages; i++)
            {
                doc.NewPage();
                doc.Add(new Paragraph("p" + i));
            }
            // Closing the document also closes the writer's FileStream, so the file is complete
            // before it is read.
            doc.Close();
        }

        /// <summary>
        /// 签章 (034): once the Word files are converted, the bid's 响应文件 tab file joins the visible
        /// chapters in their order, each found where 036 keeps it (common subfolder included; a hidden chapter
        /// drops with its attachment, one without a file is passed over); an imported bill gets the copy its
        /// seal tab opens, a bill not imported none.
        /// </summary>
        [Fact]
        public void BidSealFiles_JoinVisibleChaptersAndCopyImportedBill()
        {
            // SlnType lives on a shared options object, so it is saved here and restored in the
            // finally.
            var type = GEB7ServiceManager.OptionsService.options.SlnType;
            using (var sln = new Solution(
                "<DALMELIO><签章><签章文件目录><投标><示范文本 Value='True'><响应文件/></示范文本></投标></签章文件目录></签章>" +
                "<示范文本><投标><响应文件><Nodes>" +
                "<Node Name='第一章' Value='第一章.pdf' IsVisible='true'/><Node Name='投标函' Value='投标函' IsVisible='true'/>" +
                "<Node Name='隐藏' Value='隐藏.pdf' IsVisible='false'><Node Name='附件' Value='附件.pdf'/></Node>" +
                "<Node Name='第二章' Value='第二章.pdf' IsVisible='true'/>" +
                "</Nodes></响应文件></投标></示范文本>" +
                "<清单><投标><投标清单 FilePath='清单/投标/工程量清单.PDF' 是否导入='True'/></投标>" +
                "<招标><招标清单 FilePath='清单/招标/工程量清单.PDF' 是否导入='False'/></招标></清单></DALMELIO>"))
            {
                try
                {
                    GEB7ServiceManager.OptionsService.options.SlnType = "投标";
                    // Two A4 pages from 第一章 plus one A5 page from common/第二章 make the expected 3.
                    // The A3 hidden chapter and its attachment would add pages if they were
                    // joined, and 投标函 has no file.
                    Pdf(sln, "示范文本/响应文件/第一章.pdf", PageSize.A4, 2);
                    Pdf(sln, "示范文本/响应文件/common/第二章.pdf", PageSize.A5, 1);
                    Pdf(sln, "示范文本/响应文件/隐藏.pdf", PageSize.A3, 1);
                    Pdf(sln, "示范文本/响应文件/附件.pdf", PageSize.A3, 1);
                    // Both bills exist, but only the one marked 是否导入='True' should get
                    // 签章工程量清单.pdf.
                    Pdf(sln, "清单/投标/工程量清单.PDF", PageSize.A4, 1);
                    Pdf(sln, "清单/招标/工程量清单.PDF", PageSize.A4, 1);

                    SealFiles.Make(sln.Dir);

                    var reader = new PdfReader(Path.Combine(sln.Dir, "示范文本", "投标", "响应文件", "响应文件.pdf"));
                    try
                    {
                        Assert.Equal(3, reader.NumberOfPages);
                        // Page 2 is still 第一章 (A4) and page 3 is 第二章 (A5), so chapter order is
                        // kept.
                        Assert.Equal(PageSize.A4.Width, reader.GetPageSize(2).Width);
                        Assert.Equal(PageSize.A5.Width, reader.GetPageSize(3).Width);
                    }
                    finally
                    {
                        reader.Close();
                    }
                    Assert.True(File.Exists(Path.Combine(sln.Dir, "清单", "投标", "签章工程量清单.pdf")));
                    Assert.False(File.Exists(Path.Combine(sln.Dir, "清单", "招标", "签章工程量清单.pdf")));
                }
                finally
                {
                    GEB7ServiceManager.OptionsService.options.SlnType = type;
                }
            }
        }

        /// <summary>
        /// Without a 示范文本/响应文件 folder in the project, 036 imports a chapter as 示范文本/&lt;name&gt;.pdf:
        /// 签章 still joins it into the 响应文件 tab file.
        /// </summary>
        [Fact]
        public void BidSealFiles_FindChaptersImportedWithoutTheEntryFolder()
        {
            var type = GEB7ServiceManager.OptionsService.options.SlnType;
            using (var sln = new Solution(
                "<DALMELIO><签章><签章文件目录><投标><示范文本 Value='True'><响应文件/></示范文本></投标></签章文件目录></签章>" +
                "<示范文本><投标><响应文件><Nodes><Node Name='投标函' Value='投标函.pdf' IsVisible='true'/></Nodes></响应文件></投标></示范文本></DALMELIO>"))
            {
                try
                {
                    GEB7ServiceManager.OptionsService.options.SlnType = "投标";
                    // The chapter is placed at 示范文本/投标函.pdf, outside the 响应文件 folder.
                    Pdf(sln, "示范文本/投标函.pdf", PageSize.A4, 2);

                    SealFiles.Make(sln.Dir);

                    var reader = new PdfReader(Path.Combine(sln.Dir, "示范文本", "投标", "响应文件", "响应文件.pdf"));
                    // Both pages of 投标函 are joined.
                    Assert.Equal(2, reader.NumberOfPages);
                    reader.Close();
                }
                finally
                {
                    GEB7ServiceManager.OptionsService.options.SlnType = type;
                }
            }
        }
    }
}
