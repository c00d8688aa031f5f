using DALMELIO.Core.SyncProtocol;
using System.Collections.Generic;

namespace DALMELIO.Core
{
    /// <summary>
    /// Holds the tender-platform sync protocol an add-in registers. With a provider set
    /// (IsRegSync), a new bid project takes its data from the tender file given to Init instead
    /// of unpacking it.
    /// </summary>
    public static class GEB7SyncDataService
    {
        static ISyncProtocolHandleProvider _provider;
        static ISyncProtocolHandler _handler;

        public static bool IsRegSync
        {
            get { return _provider != null; }
        }

        public static void SetSyncProtocolProvider(ISyncProtocolHandleProvider provider)
        {
            _provider = provider;
            _handler = null;
        }

        static ISyncProtocolHandler Handler
        {
            get
            {
                if (_handler == null && _provider != null)
                    _handler = _provider.CreateHandler();
                return _handler;
            }
        }

        /// <summary>Unpacks the tender file for the protocol; returns its version text.</summary>
        public static string Init(string zbFile)
        {
            return Handler.Init(zbFile);
        }

        public static List<BidSection> PreGetBidSections(ref bool isMulBiderSection)
        {
            return Handler.PreGetBidSections(ref isMulBiderSection);
        }

        /// <summary>Checks the tender file given to Init, then writes its data into the open project.</summary>
        public static void SyncData()
        {
            Handler.Verify();
            Handler.SyncData();
        }
    }
}
