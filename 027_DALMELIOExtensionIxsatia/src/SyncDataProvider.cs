/*
 * Factory that returns a new SyncDataHandler, with its own temp folder, on every call.
 */
using DALMELIO.Core.SyncProtocol;
using DALMELIO.Core.Util;

namespace DALMELIO.Extension.Ixsatia
{
    public class SyncDataProvider : ISyncProtocolHandleProvider
    {
        public ISyncProtocolHandler CreateHandler()
        {
            return new SyncDataHandler();
        }
    }
}
