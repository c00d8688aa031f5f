/*
 * Registers host providers when the command runs: security and Aspose document handling only if a
 * given COM class is registered, and a sync-protocol provider only for 投标 solutions.
 */
using DALMELIO.Core;
using DALMELIO.Core.Command;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.SyncProtocol;
using DALMELIO.Core.Util;

namespace DALMELIO.Extension.Ixsatia
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
            if (COMHelper.IsRegistered("39E08D82-C8AC-4934-BE07-F6E816FD47A1"))
            {
                SecurityHelper.SetProvider(new DALMELIO.Security.Command.SecurityProvider());
                DocumentHelper.AddProvider(Core.Documents.DocType.Aspose, new Command.DocumentHandleProvider());
            }
            else
            {
                MessageInfo.ShowFailInfo("请确认已经安装正确的签章驱动!");
            }

            // This runs whether or not the COM check passed, so the sync provider is set even
            // after the failure message.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
            {
                GEB7SyncDataService.SetSyncProtocolProvider(new SyncDataProvider());
            }
        }
    }
}
