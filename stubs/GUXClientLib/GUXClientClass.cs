// Stand-in for the GUXClientLib COM component (the usage-log / telemetry client). It sends and keeps nothing; it
// only refuses an action logged before InitLog.
using System;

namespace GUXClientLib
{
    public class GUXClientClass
    {
        bool initialised;

        public void InitLog(string strAppName, string strAppVersion)
        {
            initialised = true;
        }

        public void LogAction(string pActName, string pActData)
        {
            if (!initialised)
                throw new InvalidOperationException("InitLog must be called before LogAction.");
        }
    }
}
