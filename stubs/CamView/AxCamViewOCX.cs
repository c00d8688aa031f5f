// Stand-in for the CamView PDF e-seal ActiveX (AxCamView.AxCamViewOCX): a plain WinForms control with the
// members 017's SignBrowser calls. It shows no document. A seal is a stamp annotation named "CamViewSeal"
// written into the PDF on save (through iTextSharp.LGPLv2.Core); signCountOfALL counts those in the open
// file plus the ones placed since it was opened. Printing does nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TSP = iTextSharp.text.pdf;

namespace AxCamView
{
    public class AxCamViewOCX : Control, System.ComponentModel.ISupportInitialize
    {
        const string SealName = "CamViewSeal";

        readonly List<string> issuers = new List<string>();
        readonly List<int> pendingSeals = new List<int>();
        string file;
        int pageCount;
        int currentPage = 1;
        int savedSeals;

        public AxHost.State OcxState { get; set; }
        public bool bShowToolbar { get; set; }
        public bool bShowMenu { get; set; }
        public bool bShowBookMark { get; set; }
        public int Ctlregion { get; set; }
        public bool bSaved { get; private set; } = true;

        /// <summary>true empties the list of accepted certificate issuers.</summary>
        public bool clearInnerCertIsseurName { set { if (value) issuers.Clear(); } }

        /// <summary>Each assignment adds one accepted certificate issuer.</summary>
        public string addCertIsseurName { set { issuers.Add(value); } }

        public int signCountOfALL { get { return savedSeals + pendingSeals.Count; } }

        public void BeginInit() { }
        public void EndInit() { }

        public void show() { }

        public void showOrHideBookMark() { bShowBookMark = !bShowBookMark; }

        public void open(string path)
        {
            var reader = new TSP.PdfReader(File.ReadAllBytes(path));
            try
            {
                pageCount = reader.NumberOfPages;
                savedSeals = 0;
                for (int i = 1; i <= pageCount; i++)
                {
                    var annots = reader.GetPageN(i).GetAsArray(TSP.PdfName.Annots);
                    if (annots == null) continue;
                    for (int j = 0; j < annots.Size; j++)
                    {
                        var annot = annots.GetAsDict(j);
                        if (annot != null && SealName.Equals(annot.GetAsString(TSP.PdfName.Nm)?.ToUnicodeString())) savedSeals++;
                    }
                }
            }
            finally { reader.Close(); }
            file = path;
            currentPage = 1;
            pendingSeals.Clear();
            bSaved = true;
        }

        public void gotoPage(int page)
        {
            if (page >= 1 && page <= pageCount) currentPage = page;
        }

        /// <summary>Places a seal on the current page, or on every page.</summary>
        public void signInPDF(bool allPages)
        {
            if (file == null) return;
            if (allPages) for (int i = 1; i <= pageCount; i++) pendingSeals.Add(i);
            else pendingSeals.Add(currentPage);
            bSaved = false;
        }

        public void save(string path, string password)
        {
            var reader = new TSP.PdfReader(File.ReadAllBytes(file));
            using (var output = new MemoryStream())
            {
                var stamper = new TSP.PdfStamper(reader, output);
                foreach (var page in pendingSeals)
                {
                    var box = reader.GetPageSize(page);
                    var rect = new iTextSharp.text.Rectangle(box.Right - 160, box.Bottom + 40, box.Right - 40, box.Bottom + 160);
                    var seal = TSP.PdfAnnotation.CreateStamp(stamper.Writer, rect, string.Join(",", issuers), SealName);
                    seal.Put(TSP.PdfName.Nm, new TSP.PdfString(SealName));
                    stamper.AddAnnotation(seal, page);
                }
                stamper.Close();
                reader.Close();
                File.WriteAllBytes(path, output.ToArray());
            }
            savedSeals += pendingSeals.Count;
            pendingSeals.Clear();
            bSaved = true;
        }

        public void closeFile()
        {
            file = null;
            pendingSeals.Clear();
            savedSeals = 0;
            pageCount = 0;
            bSaved = true;
        }

        public void printPDFFile(string printerName, string pages, bool silent) { }
    }
}
