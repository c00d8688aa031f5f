/*
 * Renders an IReport into a PDF at outputPdf, returning a bool.
 */
namespace DALMELIO.Framework
{
    public interface IReportController
    {
        bool CreatePDF(IReport report, string outputPdf);
    }
}
