using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;

namespace DALMELIO.Framework
{
    /// <summary>
    /// PDF checks made before a file is imported (iTextSharp).
    /// </summary>
    public static class PDFHelper
    {
        /// <summary>
        /// A readable PDF opened with full permission (no security set).
        /// </summary>
        public static bool IsPDF(string file)
        {
            return PDFHelperOfIText7.IsPDF(file);
        }

        /// <summary>
        /// Page numbers (from 1) holding an image larger than maxSizeKb kilobytes.
        /// </summary>
        public static List<int> FilterImagesBySize(string file, int maxSizeKb)
        {
            var pages = new List<int>();
            var reader = new PdfReader(file);
            try
            {
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    if (HasLargeImage(reader.GetPageN(i).GetAsDict(PdfName.Resources), maxSizeKb * 1024L, 0))
                        pages.Add(i);
                }
            }
            finally
            {
                reader.Close();
            }
            return pages;
        }

        static bool HasLargeImage(PdfDictionary resources, long maxBytes, int depth)
        {
            if (resources == null || depth > 10) return false;
            var xobjects = resources.GetAsDict(PdfName.Xobject);
            if (xobjects == null) return false;
            foreach (var key in xobjects.Keys)
            {
                var stream = PdfReader.GetPdfObject(xobjects.Get(key)) as PrStream;
                if (stream == null) continue;
                var subtype = stream.GetAsName(PdfName.Subtype);
                if (PdfName.Image.Equals(subtype))
                {
                    if (stream.Length > maxBytes) return true;
                }
                else if (PdfName.Form.Equals(subtype))
                {
                    if (HasLargeImage(stream.GetAsDict(PdfName.Resources), maxBytes, depth + 1)) return true;
                }
            }
            return false;
        }

        // Members used by the region modules' 签章 step (006 ConvertFilesHelper).

        /// <summary>
        /// Merges the files of an outline tree, in tree order, into workPdf with one bookmark per
        /// file (its title, nested as in the tree), optionally with page numbers and a catalog
        /// page, then copies it to outputPdf; the work file is removed unless keepWorkFile.
        /// </summary>
        public static void MergePdfFilesInsertFileName(string workPdf, string outputPdf, List<Outline> sourcePdfs, bool addPageNumber, bool insertCatalog, bool keepWorkFile)
        {
            var target = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(workPdf));
            if (addPageNumber)
                target.AddEventHandler(iText.Kernel.Events.PdfDocumentEvent.INSERT_PAGE, new WatermarkAndPageNumberEventHandler { 是否添加页码 = true, PdfFont = PdfChnFont.GetChnFontForItext7() });
            var merger = new iText.Kernel.Utils.PdfMerger(target);
            var page = 1;
            MergeWithFileNames(merger, target.GetOutlines(false), sourcePdfs, ref page);
            merger.Close();
            target.Close();
            if (insertCatalog) PDFHelperOfIText7.InsertCatalogToPDF(workPdf);
            GFileHelper.FileCopy(workPdf, outputPdf);
            if (!keepWorkFile) GFileHelper.FileDelete(workPdf);
        }

        static void MergeWithFileNames(iText.Kernel.Utils.PdfMerger merger, iText.Kernel.Pdf.PdfOutline parent, List<Outline> items, ref int page)
        {
            foreach (var item in items)
            {
                var source = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(item.target).SetUnethicalReading(true));
                var count = source.GetNumberOfPages();
                merger.Merge(source, 1, count);
                source.Close();
                var mark = parent.AddOutline(item.title);
                mark.AddAction(iText.Kernel.Pdf.Action.PdfAction.CreateGoTo(iText.Kernel.Pdf.Navigation.PdfExplicitDestination.CreateFitB(page)));
                page += count;
                if (item.items != null && item.items.Count > 0) MergeWithFileNames(merger, mark, item.items, ref page);
            }
        }

        /// <summary>
        /// Copies source to dest with the text drawn as a watermark on every page.
        /// </summary>
        public static void AddWordWatermark2PDF(string source, string dest, string word)
        {
            PDFHelperOfIText7.MergePdfFilesWithWatermark(dest, new List<Outline> { new Outline { title = System.IO.Path.GetFileNameWithoutExtension(source), target = source } }, word);
        }
    }
}
