using DALMELIO.Core.Command;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using System.Windows.Threading;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// Command that removes the document provider LaunchCmd registered (DocType.Aspose).
    /// </summary>
    public class CloseCmd : CommonCommand
    {
        public override void Run()
        {
            DocumentHelper.RemoveProvider(DocType.Aspose);
        }
    }
}
