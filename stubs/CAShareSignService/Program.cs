// Stand-in for the CA share signing service program (CAShareDetectInstallTool): serves the sign WebSocket
// (SignSocketServer: signs the awaiting file with a software key pair, or refuses a missing one) on 127.0.0.1
// (port from the first argument, else 18731, SelbeZa's SignServiceUrl) until it is idle (no open connection)
// for 30 s, printing each request it receives. A second one started while the port is served ends quietly (under Mono
// SelbeZa's IsProcessRunning sees the process as "mono" and starts it again).
using System;
using System.Net.Sockets;
using System.Threading;

namespace CAShareSignService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18731;
            SignSocketServer started;
            try { started = new SignSocketServer(port); }
            catch (SocketException ex) when (ex.SocketErrorCode == SocketError.AddressAlreadyInUse) { return; }
            using (var server = started)
            {
                server.RequestReceived += request => Console.WriteLine("sign request: " + request);
                Console.WriteLine("CA share sign service stand-in on " + server.Url);
                while (server.IdleSeconds < 30)
                {
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
