using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using DALMELIO.WixBA;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace DALMELIO.Standalone.Tests
{
    /// <summary>
    /// 002 under Mono: WixBA, RootViewModel and the pages hold WPF-typed fields, so Mono cannot load them
    /// here; the Model they share can, over a recording engine in place of Burn (Windows only).
    /// </summary>
    public class WixBATests
    {
        class VariableEngine : IBootstrapperEngine
        {
            public readonly Dictionary<string, string> Vars = new Dictionary<string, string>();
            public int GetVariableString(string n, IntPtr v, ref int c)
            {
                // An unset variable reads as this error, which Model turns into null.
                if (!Vars.TryGetValue(n, out string s)) return unchecked((int)0x80070490);   // E_NOTFOUND
                // Two-call size protocol. A null or short buffer gets c set to the length plus the
                // terminator, together with E_MOREDATA. Example: "D:\layout" is 9 chars, so c
                // becomes 10.
                if (v == IntPtr.Zero || c <= s.Length) { c = s.Length + 1; return unchecked((int)0x800700EA); } // E_MOREDATA
                // The second call copies UTF-16 with its terminator (20 bytes for "D:\layout") and
                // returns the length without it.
                byte[] b = Encoding.Unicode.GetBytes(s + "\0");
                Marshal.Copy(b, 0, v, b.Length);
                c = s.Length;
                return 0;
            }
            public void SetVariableString(string n, IntPtr v) { Vars[n] = Marshal.PtrToStringUni(v); }
            public void Plan(LaunchAction a) { }
            public void GetPackageCount(out int c) { c = 0; }
            public int GetVariableNumeric(string n, out long v) { v = 0; return -1; }
            public int GetVariableVersion(string n, out long v) { v = 0; return -1; }
            public int FormatString(string i, StringBuilder o, ref int c) { return -1; }
            public int EscapeString(string i, StringBuilder o, ref int c) { return -1; }
            public void EvaluateCondition(string c, out bool v) { v = false; }
            public void Log(LogLevel l, string m) { }
            public void SendEmbeddedError(int e, string m, int u, out int r) { r = 0; }
            public void SendEmbeddedProgress(int p, int o, out int r) { r = 0; }
            public void SetUpdate(string a, string b, long c, UpdateHashType d, byte[] e, int f) { }
            public void SetLocalSource(string a, string b, string c) { }
            public void SetDownloadSource(string a, string b, string c, string d, string e) { }
            public void SetVariableNumeric(string n, long v) { }
            public void SetVariableVersion(string n, long v) { }
            public void CloseSplashScreen() { }
            public void Detect(IntPtr h) { }
            public int Elevate(IntPtr h) { return 0; }
            public void Apply(IntPtr h) { }
            public void Quit(int e) { }
            public void LaunchApprovedExe(IntPtr h, string a, string b, int c) { }
        }

        /// <summary>
        /// Run does nothing; the class exists only to give Model a concrete
        /// BootstrapperApplication.
        /// </summary>
        class Host : BootstrapperApplication { protected override void Run() { } }

        [Fact]
        public void Model_keeps_the_folders_in_Burn_variables_and_reads_the_command_line()
        {
            const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var engine = new VariableEngine();
            var ba = new Host();
            // Engine is set through reflection, using Engine's single constructor around the fake.
            // Single() throws if that type ever has more than one constructor.
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(ba, typeof(Engine).GetConstructors(Any).Single().Invoke(new object[] { engine }));
            // Kept as object: SetValue on a value-type local would change a boxed copy. The boxed
            // value written here is the one then assigned to Command.
            object command = new Command();
            typeof(Command).GetField("action", Any).SetValue(command, LaunchAction.Layout);
            typeof(BootstrapperApplication).GetProperty("Command").SetValue(ba, command);
            var model = new Model(ba);

            // Nothing set yet, so the lookup returns E_NOTFOUND.
            Assert.Null(model.LayoutDirectory);
            model.LayoutDirectory = @"D:\layout";
            model.InstallDirectory = @"C:\DALMELIO";
            // The folder is held in the engine variable, not in the model.
            Assert.Equal(@"D:\layout", engine.Vars["WixBundleLayoutDirectory"]);
            // Read back through the engine, so both calls of the size protocol run.
            Assert.Equal(@"C:\DALMELIO", model.InstallDirectory);
            Assert.Equal(LaunchAction.Layout, model.Command.Action);
        }
    }
}
