using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DALMELIO.Framework;
using Xunit;

namespace DALMELIO.Services.Tests
{
    // ProcessLinkerManager.StartIpcLinker starts each helper host twice (through runas and directly) with the same url:
    // the second finds the address served and ends quietly, and the first goes on serving.
    public sealed class HelperHostTests : IDisposable
    {
        static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        Process host;

        public void Dispose()
        {
            if (host != null && !host.HasExited) host.Kill();
            host?.Dispose();
        }

        static Process StartHost(string url, bool redirect)
        {
            var exe = Path.Combine(BinDir, "DALMELIO.SecurityService.exe");
            // Arguments are the parent process id, the url and the service name, in the order the
            // host reads them.
            var args = $"{Process.GetCurrentProcess().Id} {url} security";
            var onMono = Type.GetType("Mono.Runtime") != null;
            // On Mono the exe runs through the mono launcher, with its path quoted for spaces.
            return Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, onMono ? $"\"{exe}\" {args}" : args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = redirect,
                RedirectStandardError = redirect,
            });
        }

        [Fact]
        public void SecondHostForTheSameAddressEndsQuietly()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system choose a free loopback port. The listener is stopped at once
            // so the host can bind it.
            var url = $"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/{Guid.NewGuid():N}/32/";
            listener.Stop();
            // The first host's output is not redirected, so nothing has to drain it while it keeps
            // serving.
            host = StartHost(url, false);
            var client = new Hprose.Client.HproseHttpClient(url);
            Assert.True(client.WaitService(20000));

            using (var second = StartHost(url, true))
            {
                // Standard output is read to the end before waiting, so a full pipe cannot keep
                // the second host from exiting.
                second.StandardOutput.ReadToEnd();
                var stderr = second.StandardError.ReadToEnd();
                Assert.True(second.WaitForExit(15000));
                Assert.Equal(0, second.ExitCode);
                Assert.Equal("", stderr);
            }
            // The address is still served by the first host's process.
            Assert.Equal(host.Id, client.ServiceProcessId());
        }
    }
}
