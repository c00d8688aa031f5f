/*
 * Hands the import framework a new XmlImportHandle on each request.
 */
using DALMELIO.Core.Import;

namespace DALMELIO.BQItem2.Command
{
    public class  XmlImportHandleProvider:IImportHandleProvider
    {
        public IImportHandler CreateHandler()
        {
            return new XmlImportHandle();
        }
    }
}
