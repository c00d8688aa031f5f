/*
 * Wraps one GUXClientLib client per instance and forwards log setup and action logging calls to
 * it, passing the arguments through unchanged.
 */
namespace DALMELIO.GuxAdapter
{
    public class Geb7GuxClient
    {
        /// <summary>
        /// Created once in the constructor and shared by both forwarding methods.
        /// </summary>
        private GUXClientLib.GUXClientClass _guxClient;

        public Geb7GuxClient()
        {
            _guxClient = new GUXClientLib.GUXClientClass();
        }

        public void InitLog(string strAppName, string strAppVersion)
        {
            _guxClient.InitLog(strAppName, strAppVersion);
        }

        public void LogAction(string pActName, string pActData)
        {
            _guxClient.LogAction(pActName, pActData);
        }
    }
}
