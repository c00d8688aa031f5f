using Hprose.Server;
using System;
using System.Threading;
using System.Windows.Forms;

namespace DALMELIO.ServiceHost
{
    /// <summary>
    /// DALMELIO.SignatureService(32).exe: serves the 签章 module (ISignDocument) on the url IpcLinker
    /// gave it. The module's window lives on this host's UI thread, so modules are created there and
    /// the host keeps a message loop until the parent process ends.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (!ServiceHost.ParseArgs(args, out var parentId, out var url))
            {
                Console.Error.WriteLine("usage: DALMELIO.SignatureService.exe <parent pid> <url> <name>");
                return 1;
            }
            var ui = new Control();
            ui.CreateControl();
            var server = new HproseHttpListenerServer(url);
            server.Add(new ServiceHost(server, create => ui.Invoke(create)));
            if (!ServiceHost.Start(server)) return 0;
            new Thread(() => { ServiceHost.WaitForParent(parentId); ui.BeginInvoke(new Action(Application.ExitThread)); }) { IsBackground = true }.Start();
            Application.Run();
            server.Stop();
            return 0;
        }
    }
}
