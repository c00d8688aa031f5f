/*
 * Unregisters the document providers for both the MsWord and WpsOffice document types when the
 * command runs.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;

namespace DALMELIO.MsWord;

public class CloseCmd : CommonCommand
{
    public override void Run()
    {
        DocumentHelper.RemoveProvider(DocType.MsWord);
        DocumentHelper.RemoveProvider(DocType.WpsOffice);
    }
}
