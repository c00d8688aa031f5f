using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DALMELIO.Framework;
using Xunit;

namespace DALMELIO.Services.Tests
{
    // The security host (DALMELIO.SecurityService.exe) started as ProcessLinkerManager starts it
    // (<pid> <url> <name>) on a loopback port of the test's choosing, called through IpcLinker as
    // SecurityAtom / GIssuance call it.
    public sealed class SecurityHostTests : IDisposable
    {
        static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Each test gets its own work folder, removed in Dispose.
        /// </summary>
        readonly string workDir = Path.Combine(Path.GetTempPath(), "svctest_" + Guid.NewGuid().ToString("N"));
        Process host;

        public SecurityHostTests()
        {
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            if (host != null && !host.HasExited) host.Kill();
            host?.Dispose();
            // A failing delete is ignored, so cleanup never fails the test.
            try { Directory.Delete(workDir, true); } catch { }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process StartHost(int parentId, string url, string name)
        {
            var exe = Path.Combine(BinDir, "DALMELIO.SecurityService.exe");
            var args = $"{parentId} {url} {name}";
            var onMono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? $"\"{exe}\" {args}" : args) { UseShellExecute = false, CreateNoWindow = true };
            return Process.Start(psi);
        }

        /// <summary>The linker with its host running, as ProcessLinkerManager.StartIpcLinker leaves it.</summary>
        IpcLinker StartLinker()
        {
            var linker = new IpcLinker("security", $"http://localhost:{FreePort()}/{Guid.NewGuid():N}/", 40000, "DALMELIO.SecurityService32.exe", "DALMELIO.SecurityService.exe");
            // This process is the host's parent, so the host runs for as long as the test does.
            host = StartHost(Process.GetCurrentProcess().Id, linker.Url, linker.Name);
            // The process id comes from the service itself, so the next assert proves the started
            // host is the one answering.
            linker.ProcessId = linker.NewClientWithoutWait().ServiceProcessId();
            return linker;
        }

        [Fact]
        public void DemoModuleSignsAndVerifiesInTheHost()
        {
            var linker = StartLinker();
            Assert.Equal(host.Id, linker.ProcessId);
            var file = Path.Combine(workDir, "bid.xml");
            File.WriteAllText(file, "<bid>1</bid>");

            var security = linker.NewClient<ISecurity>(Path.Combine(BinDir, "DALMELIO.Security.Demo.dll"));
            var sign = security.SignFile(file);

            Assert.True(security.VerifySignFile(file, sign, security.GetPublicSignKey()));
            // One appended space changes the file's bytes, so the earlier signature no longer
            // verifies.
            File.AppendAllText(file, " ");
            Assert.False(security.VerifySignFile(file, sign, security.GetPublicSignKey()));
            Assert.Equal("示例公司演示专用名称", security.GetCAName());
            // A successful NewClient records the module path as bound.
            Assert.Contains(Path.Combine(BinDir, "DALMELIO.Security.Demo.dll"), linker.BindedModules);
        }

        [Fact]
        public void MissingOrWrongModuleIsRefused()
        {
            var linker = StartLinker();
            var missing = Assert.ThrowsAny<Exception>(() => linker.NewClient<ISecurity>(Path.Combine(workDir, "DALMELIO.Security.None.dll")));
            Assert.Contains("文件缺失", missing.Message);
            // Hprose.dll exists but is not a service module, which gives a message different from
            // a missing file.
            var notAModule = Assert.ThrowsAny<Exception>(() => linker.NewClient<ISecurity>(Path.Combine(BinDir, "Hprose.dll")));
            Assert.Contains("不是有效的服务组件", notAModule.Message);
            // Neither failed bind leaves an entry.
            Assert.Empty(linker.BindedModules);

            // The environment check (ServiceManager.CheckEnvironment) reports the same without throwing.
            var check = linker.NewClient().UseService<IEnvironmentService>();
            var bad = check.Check_Module_Environment(Path.Combine(workDir, "DALMELIO.Security.None.dll"));
            Assert.False(bad.Result);
            Assert.Contains(bad.Messages, m => m.Contains("文件缺失"));
            Assert.True(check.Check_Module_Environment(Path.Combine(BinDir, "DALMELIO.Security.Demo.dll")).Result);

            // The demo module is an ISecurity; the multi-CA interface finds nothing to call.
            var mult = linker.NewClient<ISecurityMult>(Path.Combine(BinDir, "DALMELIO.Security.Demo.dll"));
            Assert.ThrowsAny<Exception>(() => mult.InitService(OpSort.签名));
        }

        [Fact]
        public void HostQuitsWhenItsParentEnds()
        {
            var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // The parent lives about one second: ping -n 2 waits one interval, and sleep 1 waits
            // one second.
            using (var parent = Process.Start(windows ? new ProcessStartInfo("cmd", "/c ping -n 2 127.0.0.1") : new ProcessStartInfo("sleep", "1")))
            {
                host = StartHost(parent.Id, $"http://localhost:{FreePort()}/{Guid.NewGuid():N}/32/", "security");
                // The host must notice that its parent has ended and exit within 15 seconds.
                Assert.True(host.WaitForExit(15000));
            }
        }
    }
}
