/*
 * Renders a report to a PDF file with iText 7. Page size and margins come from the report, and
 * each report item gets the document outline before adding its elements to the document in list
 * order. Returns true on success and false if a step throws; an error during the final close is
 * logged instead.
 */
using System;

namespace DALMELIO.Framework
{
    using iText.Kernel.Events;
    using iText.Kernel.Pdf;
    using iText.Layout;
    public class ReportController : IReportController
    {
        public bool CreatePDF(IReport report, string outputPdf)
        {
			PdfWriter pw = new PdfWriter(outputPdf);
			PdfDocument pdfDocument = new PdfDocument(pw);
			Document doc = new Document(pdfDocument);
			try
			{
				pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, new PageEventsManger());
				pdfDocument.AddEventHandler(PdfDocumentEvent.END_PAGE, new PageEventsManger());

				// Only the exact strings "Portrait" and "Landscape" change the default page size,
				// and Landscape uses the configured size rotated. Any other value keeps iText's
				// default.
				if (report.Orientation == "Portrait")
				{
					pdfDocument.SetDefaultPageSize(report.PageSize);
				}
				if (report.Orientation == "Landscape")
				{
					pdfDocument.SetDefaultPageSize(report.PageSize.Rotate());
				}
				doc.SetMargins(report.MarginTop, report.MarginRight, report.MarginBottom, report.MarginLeft);

				iText.Kernel.Pdf.PdfOutline pdfOutline = pdfDocument.GetOutlines(false);

				if (report.PageEvents == null)
					report.PageEvents = new PageEventsManger();


				int count = 0;
				foreach (IReportItem item in report.ReportItems)
				{
					item.ParentOutline = pdfOutline;
					item.GetPDFElement(doc);
					count++;
				}
				doc.Close();

				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				try
				{
					doc.Close();
				}
				catch (Exception x)
				{
					ServiceManager.LogError(x);
				}
			}
        }
    }
}
