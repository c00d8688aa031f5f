/*
 * Hands the import framework a new PdfImportHandle on each request.
 */
using DALMELIO.Core.Import;

namespace DALMELIO.BQItem2.Command
{
    public class  PdfImportHandleProvider:IImportHandleProvider
    {
        public IImportHandler CreateHandler()
        {
            return new PdfImportHandle();
        }
    }
}
