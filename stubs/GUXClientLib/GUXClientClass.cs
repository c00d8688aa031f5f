// Stand-in for the GUXClientLib COM component (the usage-log / telemetry client). It sends nothing anywhere: each
// instance keeps the application it was initialised for and the actions logged to it, in memory.
using System;
using System.Collections.Generic;

namespace GUXClientLib
{
    public class GUXClientClass
    {
        public string AppName { get; private set; }
        public string AppVersion { get; private set; }
        public List<KeyValuePair<string, string>> Actions { get; } = new List<KeyValuePair<string, string>>();

        public void InitLog(string strAppName, string strAppVersion)
        {
            AppName = strAppName;
            AppVersion = strAppVersion;
        }

        public void LogAction(string pActName, string pActData)
        {
            if (AppName == null)
                throw new InvalidOperationException("InitLog must be called before LogAction.");
            Actions.Add(new KeyValuePair<string, string>(pActName, pActData));
        }
    }
}
