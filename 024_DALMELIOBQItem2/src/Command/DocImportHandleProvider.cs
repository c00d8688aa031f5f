/*
 * Hands the import framework a new DocImportHandle on each request.
 */
using DALMELIO.Core.Import;

namespace DALMELIO.BQItem2.Command
{
    public class  DocImportHandleProvider:IImportHandleProvider
    {
        public IImportHandler CreateHandler()
        {
            return new DocImportHandle();
        }
    }
}
