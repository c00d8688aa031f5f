using DALMELIO.Core.Command;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using System.Windows.Threading;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// Command that closes text documents by removing their provider.
    /// </summary>
    public class CloseCmd : CommonCommand
    {
        public override void Run()
        {
            // Removes the provider for DocType.Text, so text documents close together.
            DocumentHelper.RemoveProvider(DocType.Text);
        }
    }
}
