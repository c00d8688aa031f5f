/*
 * Unregisters the XML, DOC, DOCX and PDF import handlers from ImportHelper, using the same
 * extension keys that LaunchCmd registers.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.Util;
using System.Windows;

namespace DALMELIO.BQItem2
{
    public class CloseCmd : CommonCommand
    {
        public override void Run()
        {
            ImportHelper.RemoveProvider("XML");
            ImportHelper.RemoveProvider("DOC");
            ImportHelper.RemoveProvider("DOCX");
            ImportHelper.RemoveProvider("PDF");
        }
    }
}
