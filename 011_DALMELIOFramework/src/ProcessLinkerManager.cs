/*
 * Launches three helper service processes and keeps IPC links to them alive. The constructor gives
 * each link a name, a localhost URL on port 20191 with a fresh GUID path, a numeric argument and
 * two executable names, and caches the links in that order. MonitorService is called repeatedly
 * and walks the cache. A link with no recorded process, or whose service is not connected, is
 * restarted through StartIpcLinker, which launches the executable, asks the new service for its
 * process id and starts the link's bound modules. A reachable service gets its live time refreshed
 * and its main window rebound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace DALMELIO.Framework
{
    public class ProcessLinkerManager : MarshalByRefObjectWithoutTimeOut
    {
        public IpcLinker Document { get; private set; }
        public IpcLinker Security { get; private set; }
        public IpcLinker Signature { get; private set; }

        /// <summary>
        /// Set while a monitoring pass runs, so a call that arrives meanwhile returns at once. It
        /// is cleared in finally even when a pass throws.
        /// </summary>
        private bool IsRunMonitor = false;
        /// <summary>
        /// Monitoring visits links in this list order, which is the order the constructor adds
        /// them.
        /// </summary>
        private List<IpcLinker> caches = new List<IpcLinker>();
        public ProcessLinkerManager()
        {
            Security = new IpcLinker("security", $"http://localhost:20191/{ GuidHelper.GetGuidN() }/", 40000, "DALMELIO.SecurityService32.exe", "DALMELIO.SecurityService.exe");
            caches.Add(Security);
            Document = new IpcLinker("document", $"http://localhost:20191/{ GuidHelper.GetGuidN() }/", 20000, "DALMELIO.RegionService.exe", "DALMELIO.RegionService.exe");
            caches.Add(Document);
            Signature = new IpcLinker("signature", $"http://localhost:20191/{ GuidHelper.GetGuidN() }/", 40000, "DALMELIO.SignatureService32.exe", "DALMELIO.SignatureService.exe");
            caches.Add(Signature);
        }

        /// <summary>
        /// Throws when the executable is missing from the application directory. Otherwise it logs
        /// the current privilege level and then runs both launch methods one after the other. Each
        /// launch method catches and logs its own failure, so this method does not throw for them.
        /// </summary>
        private void StartProcessService(IpcLinker linker)
        {
            var exepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, linker.ExeName);
            if (!File.Exists(exepath)) throw new Exception(string.Format("[{0}]文件缺失，请重新安装", linker.ExeName));
              
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            var level = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator) ? "管理员" : "普通用户";
            ServiceManager.LogDebug($"当前软件运行权限：{level}");

            StartByRunAs(linker,exepath);
            StartByProcess(linker,exepath);
        }

        private void StartByRunAs(IpcLinker linker, string exepath)
        {
            try
            {
                var runasexe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "runas.exe");
                // Runs runas with the link's trust level on a quoted command: the executable
                // followed by the current process id, the URL and the name, which are the same
                // three arguments the direct start passes.
                var result = ExecCommand($"{runasexe} {linker.Trustlevel} \"{exepath} {Process.GetCurrentProcess().Id} {linker.Url} {linker.Name}\"");
                // ExecCommand reports failures as text with this prefix. Turning that text into an
                // exception sends it to the log below.
                if (result.StartsWith("EXEC_ERROR："))
                {
                    throw new Exception($"启动[{linker.ExeName}]失败，{ result}");
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }


        /// <summary>
        /// Starts the executable directly with the process id, URL and name as arguments. The
        /// Process object is not kept, and any exception is logged rather than thrown.
        /// </summary>
        private void StartByProcess(IpcLinker linker, string exepath)
        {
           
            try
            {
                //兼容win7系统
                Process p = new Process();                
                p.StartInfo.FileName = exepath;
                p.StartInfo.Arguments = $"{Process.GetCurrentProcess().Id} {linker.Url} {linker.Name}";
                p.Start();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }


        /// <summary>
        /// Runs the command in a hidden cmd.exe on a background task. The caller then polls every
        /// 100 ms for up to 5 seconds until result becomes non-empty. result is assigned only after
        /// both output streams end, so a command that takes longer than 5 seconds makes this method
        /// return an empty string.
        /// </summary>
        private string ExecCommand(string command)
        {
            string result = "";
            GTasker.Run(new Action(() =>
            {
                Process p = new Process();
                try
                {
                    p.StartInfo.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "cmd.exe");
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    // Appending " &exit" makes cmd quit after the command, which lets ReadToEnd on
                    // stdout finish.
                    p.StandardInput.WriteLine(command + " &exit");
                    p.StandardInput.AutoFlush = true;
                    result = p.StandardOutput.ReadToEnd();
                    var error=p.StandardError.ReadToEnd();
                    // Any text on stderr replaces the stdout text with an error-marked message.
                    if (!string.IsNullOrEmpty(error)) result =$"EXEC_ERROR：\n{ error}";
                }
                catch (Exception ex)
                {
                    result = $"EXEC_ERROR：\n{ex.ToString()}";
                }
                finally
                {
                    p.WaitForExit();
                    p.Close();
                }
            }),true);

            //阻塞等待执行结果
            var timeout = DateTime.Now.AddSeconds(5);
            while (string.IsNullOrEmpty(result) && DateTime.Now < timeout)
            {
                Thread.Sleep(100);
            }
            //去掉 启动命令 &exit 自身做的反馈内容
            if (result.Contains("&exit"))result = result.Substring(result.LastIndexOf("&exit") + 5);

            return result;
        }

        public void MonitorService()
        {
            if (IsRunMonitor) return;
            try
            {
                IsRunMonitor = true;
                foreach (var linker in caches)
                {
                    try
                    {
                        // ProcessId is 0 until StartIpcLinker records it, so a link that was never
                        // started is launched here.
                        if (linker.ProcessId == 0 || !linker.IsConnectService())
                        {
                            StartIpcLinker(linker);
                            continue;
                        }

                        var service = linker.NewClientWithoutWait();
                        if (!service.Connect())
                        {
                            //监控到进程服务失联超过10分钟，进行日志提示
                            if (linker.LastLiveTime.AddMinutes(10) < DateTime.Now)
                            {
                                ServiceManager.LogDebug($"进程服务已失联{(DateTime.Now - linker.LastLiveTime).TotalMinutes}分钟。[{Process.GetCurrentProcess().Id} {linker.Url} {linker.Name}]");
                            }
                        }
                        else
                        {
                            //刷新最新在线的时间
                            linker.LastLiveTime = DateTime.Now;
                            //保证主窗体句柄始终正确
                            linker.BindMainWindow();
                        }
                    }
                    catch (Exception ex)
                    {
                        //监控到进程服务异常，记录日志
                        ServiceManager.LogDebug($"监控到进程服务异常。[{Process.GetCurrentProcess().Id} {linker.Url} {linker.Name}]");
                        ServiceManager.LogError(ex);
                    }
                }
            }
            finally
            {
                IsRunMonitor = false;
            }
        }

        /// <summary>
        /// The order of steps matters: the process must exist before its id can be requested, and
        /// modules are started on the running service. Resetting LastLiveTime makes the ten-minute
        /// warning count from this restart. A missing executable throws out of this method.
        /// </summary>
        public void StartIpcLinker(IpcLinker linker)
        {
            //拉起服务进程
            StartProcessService(linker);
            //建立连接方，Hprose有重试机制，直到超时
            linker.ProcessId = linker.NewClientWithoutWait().ServiceProcessId();
            //启动服务模块handler            
            foreach (var type in linker.BindedModules) linker.NewClientWithoutWait().StartModule(type);
            //保证在线时间正确
            linker.LastLiveTime = DateTime.Now;
        }
    }
}
