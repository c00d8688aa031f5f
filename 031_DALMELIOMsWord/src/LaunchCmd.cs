/*
 * Registers a separate new DocumentHandleProvider for each of the MsWord and WpsOffice document
 * types, so CloseCmd can later remove both.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.MsWord.Command;

namespace DALMELIO.MsWord;

public class LaunchCmd : CommonCommand
{
    public override void Run()
    {
        DocumentHelper.AddProvider(DocType.MsWord, new DocumentHandleProvider());
        DocumentHelper.AddProvider(DocType.WpsOffice, new DocumentHandleProvider());
    }
}
