/*
 * Keeps one background loop that, once a second, starts a service check on ProcessLinker in its
 * own task and stamps the time of the latest pass; the stamp lets later calls see that a loop is
 * already running.
 */
using System;
using System.Threading;
using Hprose.Client;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 调度器相关
        /// <summary>
        /// Starts a day in the past, so the first call always starts the loop.
        /// </summary>
        private static DateTime ServiceMonitorLastRun = DateTime.Now.AddDays(-1);
        internal static void StartServiceMonitor()
        {
            // A running loop updates the stamp every second, so a new loop starts only if none has
            // stamped within the last five minutes.
            if (ServiceMonitorLastRun < DateTime.Now.AddMinutes(-5)) GTasker.Run(() => ServiceMonitor());
        }
        private static void ServiceMonitor()
        {
            while (true)
            {
                try
                {
                    // The check runs as its own task, so a slow check does not delay the loop.
                    GTasker.Run(() => ProcessLinker.MonitorService());
                    ServiceMonitorLastRun = DateTime.Now;
                }
                catch (Exception e)
                {
                    LogError("服务监控线程异常", e);
                }
                finally
                {
                    Thread.Sleep(1000);//秒级即可
                }
            }
        }
        #endregion
    }
}
