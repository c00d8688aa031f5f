/*
 * Hands the import framework a new ZipImportHandle on each request.
 */
using DALMELIO.Core.Import;

namespace DALMELIO.BQItem2.Command
{
    public class  ZipImportHandleProvider:IImportHandleProvider
    {
        public IImportHandler CreateHandler()
        {
            return new ZipImportHandle();
        }
    }
}
