/*
 * Describes one host process that the client talks to over Hprose HTTP, and hands out clients for
 * it. The constructor fixes the service name, base URL, both executable names and a trust-level
 * argument. RunMode then picks the executable and adds a suffix to the URL. ProcessId starts at 0
 * and is set from outside. Every client factory except NewClientWithoutWait first polls until it
 * is non-zero. Module clients also start the named module on the host and record it in
 * BindedModules. BindMainWindow sends the main window handle to the host once per distinct handle.
 */
using Hprose.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 客户端与Host的连接器（即IPC Tool），绑定在App.exe端
    /// </summary>
    public class IpcLinker : MarshalByRefObjectWithoutTimeOut
    {
        /// <summary>
        /// Last window handle sent to the host; 0 means none has been sent yet.
        /// </summary>
        private long BindedHandle = 0;

        /// <summary>
        /// 监听到的Host的服务名称，唯一，与其监听的端口一一对应
        /// 通过该名称，找到分配的端口，和进程ID
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// Only 32 selects the 32-bit executable; any other value selects the 64-bit one.
        /// </summary>
        public int RunMode { get; set; } = 32;

        string _exe32 = "";
        string _exe64 = "";
        string _url = "";
        
        /// <summary>
        /// 获取该服务名称对应的Host的EXE文件路径
        /// </summary>
        public string ExeName
        {
            // For example, RunMode 64 returns _exe64, and so does any value other than 32.
            get { return RunMode == 32 ? _exe32 : _exe64; }
        }

        public string Url
        {
            // A base of "svc/" with RunMode 32 gives "svc/32/", so the base must end with its own
            // separator.
            get { return $"{_url}{RunMode}/"; }
        }
        /// <summary>
        /// 该服务名称对应的Host的进程ID
        /// </summary>
        public int ProcessId { get;set; }

        /// <summary>
        /// 获取进程创建时传递的参数，即信任等级字符串，必须通过此函数才能启动
        /// </summary>
        public string Trustlevel { get; private set; }

        /// <summary>
        /// 绑定的模块名称，当有模块注册从，则会自动创建
        /// </summary>
        public List<string> BindedModules { get; private set; } = new List<string>();

        /// <summary>
        /// 上次通信时间
        /// </summary>
        public DateTime LastLiveTime { get; set; }

        /// <summary>
        /// 指定要启动的进程参数
        /// </summary>
        /// <param name="name">服务名称服务名称</param>
        /// <param name="url">地址Url</param>
        /// <param name="trustlevel">信任等级</param>
        /// <param name="exe32name">32位程序名称</param>
        /// <param name="exe64name">64位程序名称</param>
        public IpcLinker(string name, string url,int trustlevel, string exe32name, string exe64name)
        {
            Name = name;
            _url = url;
            // The integer is written with its decimal digits after "0x": 4096 yields
            // "/trustlevel:0x4096".
            Trustlevel = $"/trustlevel:0x{trustlevel}";
            // Counts as a fresh contact at construction.
            LastLiveTime = DateTime.Now;
            _exe32 = exe32name;
            _exe64 = exe64name;
        }

        /// <summary>
        /// 等待进程启动
        /// </summary>
        /// <param name="timeout">超时时间，默认30s</param>
        void WaitProcess(int timeout = 30000)
        {
            // With the default 30000 ms and a 250 ms sleep per pass, this polls about 120 times
            // before giving up.
            var time = DateTime.Now.AddMilliseconds(timeout);
            while (ProcessId == 0)
            {
                try
                {
                    // The sleep in finally still runs before the exception leaves the loop.
                    if (DateTime.Now > time) throw new G7Exception("本电脑进程服务未能启动，请更换电脑重试");
                }
                finally { Thread.Sleep(250); }
            }
        }

        /// <summary>
        /// 创建一个远程客户端
        /// </summary>
        /// <typeparam name="T">服务的接口类型</typeparam>
        /// <param name="filename">文件名称，如TYGS6Winform.dll</param>
        public T NewClient<T>(string filename)
        {
            // Blocks until ProcessId has been set from outside, or throws after 30 s.
            WaitProcess();
            // 86400000 / 60 is 1440000 for KeepAliveTimeout, and Timeout is 86400000.
            var client = new HproseHttpClient(Url)
            {
                KeepAlive = true,
                KeepAliveTimeout = 86400000 / 60,
                Timeout = 24 * 60 * 60 * 1000
            };
            // Unlike the private overload, a service that does not answer within 20000 makes this
            // throw.
            if (!TypeExtension.WaitService(client, 20000)) throw new G7Exception("进程服务未开启，请稍后重试");
            // DispatcherHelper.DoEvents runs while a response is awaited.
            client.ActionInWaitResponse = () => DispatcherHelper.DoEvents();
            client.StartModule(filename);
            // Each module name is recorded once, however many clients are created for it.
            if (!BindedModules.Contains(filename)) BindedModules.Add(filename);
            // Returns a typed proxy over the same client, after the module has been started.
            return client.UseService<T>();
        }

        /// <summary>
        /// 创建一个远程客户端
        /// </summary>
        /// <param name="filename">文件名称，如TYGS6Winform.dll</param>
        public HproseHttpClient NewClient(string filename)
        {
            WaitProcess();
            var client = new HproseHttpClient(Url)
            {
                KeepAlive = true,
                KeepAliveTimeout = 86400000 / 60,
                Timeout = 24 * 60 * 60 * 1000
            };
            // Same wait-and-start sequence as the generic overload, but it returns the raw client.
            if (!TypeExtension.WaitService(client, 20000)) throw new G7Exception("进程服务未开启，请稍后重试");
            client.ActionInWaitResponse = () => DispatcherHelper.DoEvents();
            client.StartModule(filename);
            if (!BindedModules.Contains(filename)) BindedModules.Add(filename);
            return client;
        }
        /// <summary>
        /// 创建一个远程客户端
        /// </summary>
        public HproseHttpClient NewClient(int timeout = 1*60*1000)
        {
            // Waits for the process; the timeout is used for both KeepAliveTimeout and Timeout.
            return NewClient(true,timeout);
        }
        /// <summary>
        /// 创建一个远程客户端，但不等待启动
        /// </summary>
        public HproseHttpClient NewClientWithoutWait()
        {
            // Skips the ProcessId poll, so it can be called while ProcessId is still 0.
            return NewClient(false,60*1000);
        }

        /// <summary>
        /// 创建一个远程客户端
        /// </summary>
        HproseHttpClient NewClient(bool waitprocess,int clientTimeout )
        {
            // Starts no module and records nothing in BindedModules.
            if (waitprocess) WaitProcess();
            var client = new HproseHttpClient(Url)
            {
                KeepAlive = true,
                KeepAliveTimeout = clientTimeout,
                Timeout = clientTimeout
            };
            client.ActionInWaitResponse = () => DispatcherHelper.DoEvents();
            // The result is not checked, so the client is returned whatever WaitService reports.
            client.WaitService(20000);
            return client;
        }

        /// <summary>
        /// 检查远程进程是否在运行
        /// </summary>
        /// <returns></returns>
        public bool IsConnectService()
        {
            // Returns false right away, without asking the OS, while no process id has been set.
            if (ProcessId == 0) return false;
            try
            {
                // GetProcessById throws for an id with no running process, so an exited host ends
                // up in the catch.
                return Process.GetProcessById(ProcessId) != null;
            }
            catch (Exception ex)
            {
                // Logged and reported as not connected, never rethrown.
                ServiceManager.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// 通知服务进程当前的主窗体
        /// 进程服务会使用该主窗体作为它所创建窗体的父窗体
        /// </summary>
        public void BindMainWindow()
        {
            // WindowInteropHelper has to be used on the window's own thread, hence the dispatcher.
            DispatcherHelper.Invoke(() =>
            {
                var handle = new WindowInteropHelper(ServiceManager.MainWindow).Handle.ToInt64();
                // A handle of 0 means the window has no native handle yet. A handle equal to
                // BindedHandle has already been sent.
                if (handle == 0 || handle == BindedHandle) return;
                // Default overload: waits for the process and uses a 60000 timeout.
                var client = NewClient();
                client.RegistParent(handle);
                // Set only after RegistParent returns, so a throw leaves the old value and a later
                // call tries again.
                BindedHandle = handle;
            });
        }
    }
}
