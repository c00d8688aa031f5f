/*
 * Starts a separate region service process for the current solution's region and returns an Hprose
 * HTTP proxy of type T that talks to it. Every call launches a new DALMELIO.RegionService.exe,
 * passing it the current process id, the mark, the region and the type, then calls
 * WaitService(10000) on a localhost client whose path is built from the same values and throws if
 * that fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DALMELIO.Framework
{
    public static class RegionServiceHelper
    {
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mark"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static T StartService<T>(string type, string mark="")
        {
            // Module must be set, since its Region is used for the default mark, the process
            // arguments and the client path.
            if (ServiceManager.SlnService.CurrentSln.Module== null)
            {
                throw new Exception("SolutionModel.Module为null，地区未知，无法连接服务");
            }

            if (string.IsNullOrEmpty(mark))
            { 
                // Example: region R1 and type ISignatureService give the mark
                // R1.ISignatureService, which then also appears after region and type in the
                // client path.
                mark = string.Format("{0}.{1}",ServiceManager.SlnService.CurrentSln.Module.Region,type);
            }

            var proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALMELIO.RegionService.exe");
            proc.StartInfo.Arguments = string.Format("{0} {1} {2} {3}", System.Diagnostics.Process.GetCurrentProcess().Id,mark,ServiceManager.SlnService.CurrentSln.Module.Region,type);
            if (!File.Exists(proc.StartInfo.FileName))
            {
                throw new Exception("[DALMELIO.RegionService]文件缺失，请尝试重新安装");
            }
            if (!proc.Start())
            {
                throw new Exception("未能启动地区服务，请稍后再试");
            }

            var client = new Hprose.Client.HproseHttpClient(string.Format("http://localhost:20191/{0}/{1}{2}{3}/", System.Diagnostics.Process.GetCurrentProcess().Id, ServiceManager.SlnService.CurrentSln.Module.Region, type, mark));
            client.KeepAlive = true;
            client.KeepAliveTimeout = 60000;
            // 60000 * 60 * 24 is 86,400,000.
            client.Timeout = 60000 * 60 * 24;
            if (!client.WaitService(10000))
            {
                throw new Exception("未能加载地区插件，请稍后再试");
            }
            return client.UseService<T>();
        }


    }
}
