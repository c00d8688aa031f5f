// Replacement for the update server: hosts UpdateService on a loopback url until Enter (or the process ends).
using System;
using System.Threading;
using Hprose.Server;

namespace Geb7UpdateServer
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:20200/update/";

        public static HproseHttpListenerServer Start(string folder, string url)
        {
            var server = new HproseHttpListenerServer(url);
            server.Add(new UpdateService(folder));
            // AutoUpdater waits for the service with WaitService, which calls this.
            server.Add("_Connect_Region_Service", new Func<bool>(() => true));
            server.Start();
            return server;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Geb7UpdateServer <packages folder> [url, default " + DefaultUrl + "]");
                return 1;
            }
            var url = args.Length > 1 ? args[1] : DefaultUrl;
            var server = Start(args[0], url);
            Console.WriteLine("update server on " + url + " serving " + args[0]);
            if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}
