/*
 * Builds and edits PDFs with iText 7. The public merge methods are presets over two private
 * routines: one keeps each source's own bookmarks, the other drops them and adds one top-level
 * bookmark per source. Both can attach a handler that adds a watermark and page numbers as pages
 * are inserted. InsertCatalogToPDF reads a file's outline into the shared static CatalogOutlines
 * list, renders it as table-of-contents pages and rewrites the file with those pages in front.
 * Other helpers wrap an image into a PDF, strip bookmarks by rewriting a file from a temporary
 * copy, and test whether a PDF opens with full permission.
 */
using iText.IO;
using iText.IO.Image;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Canvas.Draw;
using iText.Kernel.Pdf.Navigation;
using iText.Kernel.Utils;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Path = System.IO.Path;


namespace DALMELIO.Framework
{
    public class PDFHelperOfIText7
    {
        #region Methods

        /// <summary>
        /// The four presets differ only in the watermark and page-number flags they pass; the
        /// watermark text goes to the handler together with its flag.
        /// </summary>
        public static void MergePdfFilesWithOutWatermarkAndPageNumber(string outputPdf, List<Outline> sourcePdfs)
        {
            MergePdfFilesForAll(outputPdf, sourcePdfs);
        }
        public static void MergePdfFilesWithWatermark(string outputPdf, List<Outline> sourcePdfs, string wordOfWaterMark)
        {
            MergePdfFilesForAll(outputPdf, sourcePdfs, true, wordOfWaterMark);
        }
        public static void MergePdfFilesWithPageNumber(string outputPdf, List<Outline> sourcePdfs)
        {
            MergePdfFilesForAll(outputPdf, sourcePdfs, false, string.Empty, true);
        }
        public static void MergePdfFilesWithWatermarkAndPageNumber(string outputPdf, List<Outline> sourcePdfs, string wordOfWaterMark)
        {
            MergePdfFilesForAll(outputPdf, sourcePdfs, true, wordOfWaterMark, true);
        }

        //不插入目录
        public static void MergePdfFilesWithOutWatermarkAndPageNumber_WithOutInsertInnerBookMarks(string outputPdf, List<Outline> sourcePdfs)
        {
            //先将每个Outline的书签去掉
            foreach (var pdf in sourcePdfs)
            {
                // Bookmarks are stripped in place in each source file, so this preset changes its
                // inputs on disk; the other three presets of this group leave the sources
                // untouched.
                RemovePDFbookmarks(pdf.target);
            }
            MergePdfFilesForAll_WithOutInsertInnerBookMarks(outputPdf, sourcePdfs);
        }
        public static void MergePdfFilesWithWatermark_WithOutInsertInnerBookMarks(string outputPdf, List<Outline> sourcePdfs, string wordOfWaterMark)
        {
            MergePdfFilesForAll_WithOutInsertInnerBookMarks(outputPdf, sourcePdfs, true, wordOfWaterMark);
        }
        public static void MergePdfFilesWithPageNumber_WithOutInsertInnerBookMarks(string outputPdf, List<Outline> sourcePdfs)
        {
            MergePdfFilesForAll_WithOutInsertInnerBookMarks(outputPdf, sourcePdfs, false, string.Empty, true);
        }
        public static void MergePdfFilesWithWatermarkAndPageNumber_WithOutInsertInnerBookMarks(string outputPdf, List<Outline> sourcePdfs, string wordOfWaterMark)
        {
            MergePdfFilesForAll_WithOutInsertInnerBookMarks(outputPdf, sourcePdfs, true, wordOfWaterMark, true);
        }

        public static void InsertCatalogToPDF(string sourcePDfFile)
        {
            //sourcePDfFile 为源文件路径，需要给他插入目录信息和页码信息
            //首先生成他的目录信息


            //先创建一份源文件的临时文件（原始文件）
            var targetFilePath = Path.GetDirectoryName(sourcePDfFile);
            // The pages are read from a GUID-named copy in the same folder because the PdfWriter
            // opened below truncates the original path.
            var sourceCopyFile = targetFilePath + "\\" + GuidHelper.GetGuidN() + ".pdf";
            File.Copy(sourcePDfFile, sourceCopyFile, true);
            //获取原始文件的目录结构
            PdfDocument sourcePdfDoc = new PdfDocument(new PdfReader(sourceCopyFile));//pdfDoc为准备制作目录的文件

            // Outline entries are collected into the static CatalogOutlines list, which is
            // cleared first so the catalog holds only this file's entries.
            PdfOutline SourceOutLine= sourcePdfDoc.GetOutlines(true);
            // The Dests name tree is passed down so named destinations in the outline can be
            // resolved to pages.
            PdfNameTree SourcenameTree = sourcePdfDoc.GetCatalog().GetNameTree(PdfName.Dests);
            CatalogOutlines.Clear();
            InitListOutLines(SourceOutLine, sourcePdfDoc, SourcenameTree);

            // A fixed name in the target folder, so each call overwrites the catalog file from the
            // previous one.
            var catalogPdfFile = targetFilePath + "\\" + "catalogPdf.pdf";
            CreateCatalogPdfOnly(catalogPdfFile, CatalogOutlines);

            // Opening a writer on the original path empties it; the catalog pages are merged first
            // and the copy's pages after, so the table of contents comes first.
            PdfDocument resultWriterTo = new PdfDocument(new PdfWriter(sourcePDfFile));
            PdfMerger pdfMerge = new PdfMerger(resultWriterTo);
            PdfDocument CopyOfcatalogPdfFile = new PdfDocument(new PdfReader(catalogPdfFile));
            pdfMerge.Merge(CopyOfcatalogPdfFile, 1, CopyOfcatalogPdfFile.GetNumberOfPages());
            pdfMerge.Merge(sourcePdfDoc, 1, sourcePdfDoc.GetNumberOfPages());
            pdfMerge.Close();
            CopyOfcatalogPdfFile.Close();

            //释放掉原始文件
            sourcePdfDoc.Close();
            resultWriterTo.Close();

        }

        /// <summary>
        /// Lays the image out on an A4 document saved to a GUID-named PDF next to the destination,
        /// copies that over destPdfPath with FileCopy's retries and overwrite, and deletes the
        /// temporary PDF in finally even when adding the image fails.
        /// </summary>
        public static void InsertImgToPdf(string ImgSourcePath, string destPdfPath)
        {
            string ImgToPdfFile = Path.GetDirectoryName(destPdfPath) + "\\" + GuidHelper.GetGuidN() + ".pdf";
            Document document = new Document(new PdfDocument(new PdfWriter(ImgToPdfFile)), PageSize.A4);
            try
            {
                document.Add(new Image(ImageDataFactory.Create(ImgSourcePath)));
                document.Close();
                GFileHelper.FileCopy(ImgToPdfFile, destPdfPath);
            }
            finally { 
                document.Close();
                GFileHelper.FileDelete(ImgToPdfFile);
            }
                         
        }

        /// <summary>
        /// The file is copied to temp.pdf in its own folder and rewritten from that copy. PdfMerger
        /// copies outlines by default, so the Outlines entry is removed from the new catalog
        /// afterwards; the temp file is then deleted.
        /// </summary>
        public static void RemovePDFbookmarks(string PDFFile)
        {
            string temp = Path.GetDirectoryName(PDFFile) + "\\temp.pdf";
            File.Copy(PDFFile, temp, true);
            
            //进行去除书签操作
            PdfDocument pdfDcoument = new PdfDocument(new PdfWriter(PDFFile));
            PdfMerger pdfMerge = new PdfMerger(pdfDcoument);
            // Unethical reading lets iText copy pages from files whose owner password would
            // otherwise block it.
            var pdfReader = new PdfReader(temp).SetUnethicalReading(true);
            var sourceDoc = new PdfDocument(pdfReader);
            pdfMerge.Merge(sourceDoc, 1, sourceDoc.GetNumberOfPages());
            pdfDcoument.GetCatalog().GetPdfObject().Remove(PdfName.Outlines);
            pdfMerge.Close();
            pdfDcoument.Close();
            pdfReader.Close();

            GFileHelper.FileDelete(temp);
        }

        #endregion

        #region privateMothedsAndFiles

        /// <summary>
        /// Returns true only when the file parses and the reader has full permission, so files
        /// restricted by an owner password report false. Any exception is logged and gives false.
        /// </summary>
        public static bool IsPDF(string file)
        {
            try
            {
                var isPdf = false;
                //文档为有效pdf文档的条件为，文档拥有完整权限
                PdfReader reader = new PdfReader(file);
                try
                {
                    PdfDocument pdfDoc = new PdfDocument(reader);
                    if (reader.IsOpenedWithFullPermission())
                        isPdf = true;
                    pdfDoc.Close();
                }
                finally
                {
                    reader.Close();
                }
                return isPdf;
            }
            catch (Exception ex) 
            {
                ServiceManager.LogError(ex);
                return false;
            }
        }

        #endregion


        #region PdfUtils
        public class OutLineForCol
        {
            public string Title { get; set; }
            public int PageNum { get; set; }
        }
        /// <summary>
        /// Shared by all callers and filled by InitListOutLines; InsertCatalogToPDF clears it
        /// before each fill.
        /// </summary>
        public static List<OutLineForCol> CatalogOutlines = new List<OutLineForCol>();
        /// <summary>
        /// 将指定集合合并成目标PDF文件
        /// </summary>
        /// <param name="outputPdf">输出PDF</param>
        /// <param name="sourcePdfs">输入PDF</param>
        /// <param name="IsAddWaterMark">是否追加水印</param>
        /// <param name="WordOfWaterMark">水印字符串</param>
        /// <param name="IsAddPageNumber">是否加页码</param>
        /// <returns></returns>
        private static void MergePdfFilesForAll(string outputPdf, List<Outline> sourcePdfs, bool IsAddWaterMark = false, string WordOfWaterMark = "", bool IsAddPageNumber = false)
        {
            // The font is loaded on every call, but the handler is attached only when a watermark
            // or page numbers are requested. It listens for INSERT_PAGE, so it runs for each page
            // as the merger adds it.
            PdfDocument targetPdf = new PdfDocument(new PdfWriter(outputPdf));
            var cjkFont = PdfChnFont.GetChnFontForItext7();
            if (IsAddPageNumber | IsAddWaterMark)
            {
                var ap = new WatermarkAndPageNumberEventHandler();
                ap.是否添加水印 = IsAddWaterMark;
                ap.是否添加页码 = IsAddPageNumber;
                ap.水印字符串 = WordOfWaterMark;
                ap.PdfFont = cjkFont;
                targetPdf.AddEventHandler(PdfDocumentEvent.INSERT_PAGE, ap);
            }
    
            PdfMerger pdfMerge = new PdfMerger(targetPdf);
            PdfDocument tempDoc = null;
            foreach (Outline sourcePdf in sourcePdfs)
            {
                // Each source is opened with unethical reading so that permission restrictions do
                // not stop the merge, and it is closed right after its pages are copied.
                PdfReader pdfReader = new PdfReader(sourcePdf.target).SetUnethicalReading(true);
                tempDoc = new PdfDocument(pdfReader);
                pdfMerge.Merge(tempDoc, 1, tempDoc.GetNumberOfPages());
                tempDoc.Close();
            }
            
            pdfMerge.Close();
            tempDoc?.Close();
            targetPdf.Close();
        }
            

        private static void MergePdfFilesForAll_WithOutInsertInnerBookMarks(string outputPdf, List<Outline> sourcePdfs, bool IsAddWaterMark = false, string WordOfWaterMark = "", bool IsAddPageNumber = false)
        {
            PdfDocument targetPdf = new PdfDocument(new PdfWriter(outputPdf));
            var cjkFont = PdfChnFont.GetChnFontForItext7();     
            if (IsAddPageNumber | IsAddWaterMark)
            {
                var ap = new WatermarkAndPageNumberEventHandler();
                ap.是否添加水印 = IsAddWaterMark;
                ap.是否添加页码 = IsAddPageNumber;
                ap.水印字符串 = WordOfWaterMark;
                ap.PdfFont = cjkFont;
                targetPdf.AddEventHandler(PdfDocumentEvent.INSERT_PAGE, ap);
            }
            
            // The arguments set mergeTags true and mergeOutlines false, so the sources' own
            // bookmarks are not copied.
            PdfMerger pdfMerge = new PdfMerger(targetPdf, true, false);
            PdfDocument tempDoc = null;
            // The root outline of the output; one child is added under it per source.
            PdfOutline head = targetPdf.GetOutlines(false);
            int startings = 1;
            foreach (Outline sourcePdf in sourcePdfs)
            {
                PdfReader pdfReader = new PdfReader(sourcePdf.target).SetUnethicalReading(true);
                tempDoc = new PdfDocument(pdfReader);
                pdfMerge.Merge(tempDoc, 1, tempDoc.GetNumberOfPages());

                // Bookmark targets are running page totals: sources of 3 and 5 pages give
                // bookmarks at pages 1 and 4, and startings ends at 9. FitB fits the page's
                // content bounds to the window.
                PdfOutline child = head.AddOutline(sourcePdf.title);
                child.AddAction(PdfAction.CreateGoTo(PdfExplicitDestination.CreateFitB(startings)));
                startings += tempDoc.GetNumberOfPages();
                tempDoc.Close();
            }            
            
            pdfMerge.Close();
            tempDoc?.Close();
            targetPdf.Close();
        }

        /// <summary>
        /// Walks the outline depth first, parents before children, so entries keep bookmark order.
        /// totalPage is added to each page number; InsertCatalogToPDF passes none, so the offset is
        /// 0.
        /// </summary>
        private static void InitListOutLines(PdfOutline root,PdfDocument sourcePdf,PdfNameTree destsTree, int totalPage = 0)
        {
            var nameOfTheRootTitle = root.GetTitle();
            // The root outline node is titled "Outlines" and has no destination, nor has a bookmark
            // that opens a link: these are skipped and only their children are listed.
            if (!nameOfTheRootTitle.Equals("Outlines") && root.GetDestination() != null) {
                // GetDestinationPage resolves a named or explicit destination to its page object,
                // and GetPageNumber turns that into a 1-based page number.
                var pageOfRoot = sourcePdf.GetPageNumber(root.GetDestination().GetDestinationPage(destsTree.GetNames())) + totalPage;
                CatalogOutlines.Add(new OutLineForCol { Title = nameOfTheRootTitle, PageNum = pageOfRoot });
            }
                
            foreach (PdfOutline page in root.GetAllChildren())
            {
                InitListOutLines(page, sourcePdf, destsTree, totalPage);
            }
        }

        /// <summary>
        /// Writes a heading and two blank paragraphs, then one line per entry, and returns the page
        /// count, read before the document is closed.
        /// </summary>
        private static int CreateCatalogPdfOnly(string targetFile,List<OutLineForCol> catalogs)
        {
            //第一次创建出空pdf，目录写进去
            var targetPdf = new PdfDocument(new PdfWriter(targetFile));
            var cjkFont = PdfChnFont.GetChnFontForItext7();

            var doc = new Document(targetPdf);
            doc.Add(new Paragraph(new Text("      目录      ").SetFont(cjkFont)).SetTextAlignment(TextAlignment.CENTER));
            doc.Add(new Paragraph(new Text("                          ").SetFont(cjkFont)).SetTextAlignment(TextAlignment.CENTER));
            doc.Add(new Paragraph(new Text("                          ").SetFont(cjkFont)).SetTextAlignment(TextAlignment.CENTER));
            foreach (var c in catalogs)
            {
                Paragraph p = new Paragraph();
                p.SetFont(cjkFont);
                // A right-aligned tab stop at 540 points with a dotted leader pushes the page
                // number to the right, after a row of dots.
                p.AddTabStops(new TabStop(540, TabAlignment.RIGHT, new DottedLine()));
                p.Add(c.Title);
                p.Add(new Tab());
                // The printed number is one less than the stored page: an entry on page 3 of the
                // source shows 2.
                p.Add((c.PageNum-1).ToString());
                doc.Add(p);
            }
            var TotalPage = targetPdf.GetNumberOfPages();
            doc.Close();
            targetPdf.Close();
            return TotalPage;
        }
        #endregion
    }
}
