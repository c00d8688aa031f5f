using DALMELIO.Framework;
using Hprose.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace DALMELIO.ServiceHost
{
    /// <summary>
    /// The service a helper host publishes on the url its parent gave it (IpcLinker, TypeExtension):
    /// its process id, the parent window, the module dlls to load and publish, the environment check.
    /// </summary>
    public class ServiceHost : IEnvironmentService
    {
        readonly HproseHttpListenerServer server;
        readonly Func<Func<object>, object> onOwnerThread;
        readonly Dictionary<string, List<IRegionService>> modules = new Dictionary<string, List<IRegionService>>(StringComparer.OrdinalIgnoreCase);
        long parentHandle;

        /// <param name="onOwnerThread">Runs the creation of module objects (on the host's UI thread where the host has one).</param>
        public ServiceHost(HproseHttpListenerServer server, Func<Func<object>, object> onOwnerThread)
        {
            this.server = server;
            this.onOwnerThread = onOwnerThread;
        }

        public int _Connect_Region_Service()
        {
            return Process.GetCurrentProcess().Id;
        }

        public void _Regist_Parent(long handle)
        {
            lock (modules)
            {
                parentHandle = handle;
                foreach (var service in modules.Values.SelectMany(p => p)) service.ParentHandle = new IntPtr(handle);
            }
        }

        public bool _Is_Registed_Module()
        {
            lock (modules) return modules.Count > 0;
        }

        /// <summary>
        /// Loads the dll once and publishes every service class in it (public, with a parameterless
        /// constructor, implementing IRegionService) under its method names.
        /// </summary>
        public void _Register_Module(string filename)
        {
            var path = FullPath(filename);
            lock (modules)
            {
                if (modules.ContainsKey(path)) return;
                if (!File.Exists(path)) throw new FileNotFoundException($"[{Path.GetFileName(filename)}]文件缺失，请尝试重新安装", filename);
                var types = Assembly.LoadFrom(path).GetExportedTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(IRegionService).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    .ToList();
                if (types.Count == 0) throw new Exception($"[{Path.GetFileName(filename)}]不是有效的服务组件");
                var services = new List<IRegionService>();
                foreach (var type in types)
                {
                    IRegionService service;
                    try { service = (IRegionService)onOwnerThread(() => Activator.CreateInstance(type)); }
                    catch (TargetInvocationException ex)
                    {
                        Exception inner = ex;
                        while (inner is TargetInvocationException && inner.InnerException != null) inner = inner.InnerException;
                        throw inner;
                    }
                    service.ParentHandle = new IntPtr(parentHandle);
                    services.Add(service);
                }
                foreach (var service in services) server.Add(service);
                modules.Add(path, services);
            }
        }

        /// <summary>
        /// The module loads and publishes, and the checks it ships (IRunResultChecker) pass.
        /// </summary>
        public EnvironmentResult Check_Module_Environment(string filename)
        {
            var result = new EnvironmentResult(Path.GetFileName(filename), Path.GetFileName(filename), new List<string>(), true);
            try
            {
                _Register_Module(filename);
                var checkers = Assembly.LoadFrom(FullPath(filename)).GetExportedTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(IRunResultChecker).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
                foreach (var type in checkers) result.Join(((IRunResultChecker)Activator.CreateInstance(type)).Execute());
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.Messages.Add(ex.Message);
            }
            return result;
        }

        static string FullPath(string filename)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename));
        }

        /// <summary>
        /// Command line of a helper host, as ProcessLinkerManager starts it: &lt;parent pid&gt; &lt;url&gt; &lt;name&gt;.
        /// </summary>
        public static bool ParseArgs(string[] args, out int parentId, out string url)
        {
            parentId = 0;
            url = null;
            if (args.Length < 2 || !int.TryParse(args[0], out parentId)) return false;
            url = args[1];
            return true;
        }

        /// <summary>
        /// Starts the server; false when another host already serves its address (StartIpcLinker starts a host both
        /// through runas and directly, so two can start for one url), and this one then ends quietly.
        /// </summary>
        public static bool Start(HproseHttpListenerServer server)
        {
            try
            {
                server.Start();
                return true;
            }
            catch (HttpListenerException ex) when (ex.ErrorCode == 183 || ex.ErrorCode == 32) { return false; }
            catch (SocketException ex) when (ex.SocketErrorCode == SocketError.AddressAlreadyInUse) { return false; }
        }

        /// <summary>Blocks until the parent process has ended.</summary>
        public static void WaitForParent(int parentId)
        {
            while (true)
            {
                try
                {
                    using (var parent = Process.GetProcessById(parentId))
                        if (parent.HasExited) return;
                }
                catch (ArgumentException) { return; }
                catch (InvalidOperationException) { return; }
                Thread.Sleep(1000);
            }
        }
    }
}
