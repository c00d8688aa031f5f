using Hprose.Server;
using System;

namespace DALMELIO.ServiceHost
{
    /// <summary>
    /// DALMELIO.SecurityService(32).exe: serves the 加解密 module (ISecurity, ISecurityMult) on the url
    /// IpcLinker gave it, until the parent process ends.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (!ServiceHost.ParseArgs(args, out var parentId, out var url))
            {
                Console.Error.WriteLine("usage: DALMELIO.SecurityService.exe <parent pid> <url> <name>");
                return 1;
            }
            var server = new HproseHttpListenerServer(url);
            server.Add(new ServiceHost(server, create => create()));
            if (!ServiceHost.Start(server)) return 0;
            ServiceHost.WaitForParent(parentId);
            server.Stop();
            return 0;
        }
    }
}
