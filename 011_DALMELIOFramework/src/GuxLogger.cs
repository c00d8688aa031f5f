using System;
using System.Collections.Generic;
using DALMELIO.GuxAdapter;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Usage log of the framework and the region modules, written through the GUX client (DALMELIO.GuxAdapter). Each
    /// action is sent as its name plus a JSON record of the headers, product, session, region and the action's data.
    /// Nothing is sent unless every region enables the GUX platform (ServiceManager.IsGux), or when the client could not
    /// be created.
    /// </summary>
    public class GuxLogger
    {
        Geb7GuxClient client;

        public string ProductId { get; private set; }
        public string ProductName { get; private set; }
        public string Version { get; private set; }
        public string SessionId { get; private set; }
        public GRegion Region { get; private set; }

        /// <summary>
        /// Sent with every action (e.g. 软件安装码).
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public void Init(string pid, string pname, string vers, string session)
        {
            ProductId = pid;
            ProductName = pname;
            Version = vers;
            SessionId = session;
            try
            {
                client = new Geb7GuxClient();
                client.InitLog(pname, vers);
            }
            catch (Exception ex)
            {
                client = null;
                ServiceManager.LogError("GUX日志初始化失败", ex);
            }
        }

        /// <summary>
        /// Later actions are logged under this region.
        /// </summary>
        public void ChangeToRegion(GRegion region)
        {
            Region = region;
        }

        /// <summary>
        /// An action of the framework itself (title bar, tool bar, start, quit).
        /// </summary>
        public void LogComnAction(FnSort fnSort, Dictionary<string, string> datas = null)
        {
            Log("comn", (int)fnSort, fnSort.Name(), datas);
        }

        /// <summary>
        /// An action of the region module.
        /// </summary>
        public void LogRegionAction(int fnCode, string fnName, Dictionary<string, string> datas = null)
        {
            Log("region", fnCode, fnName, datas);
        }

        void Log(string scope, int fnCode, string fnName, Dictionary<string, string> datas)
        {
            if (client == null || !ServiceManager.IsGux) return;
            var record = new Dictionary<string, object>
            {
                { "scope", scope },
                { "pid", ProductId },
                { "pname", ProductName },
                { "vers", Version },
                { "session", SessionId },
                { "time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "region", Region?.专业标识 ?? "" },
                { "regionVers", Region?.当前版本 ?? "" },
                { "fnCode", fnCode },
                { "fnName", fnName },
                { "headers", Headers },
                { "datas", datas ?? new Dictionary<string, string>() },
            };
            try
            {
                client.LogAction(fnName, JsonHelper.SerializeObject(record));
            }
            catch (Exception ex)
            {
                ServiceManager.LogError("GUX日志记录失败", ex);
            }
        }
    }
}
