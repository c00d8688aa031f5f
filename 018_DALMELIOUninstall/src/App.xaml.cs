/*
 * Entry point that either runs one command and ends, or prepares the uninstall UI. The first
 * argument picks the mode: "unzip" with three arguments extracts a package, "icon" flushes shell
 * associations, and "install" with two runs a silent installer. Each of these modes throws on
 * purpose, so the catch logs the message to Uninstall.log and kills the process. Any other first
 * argument is stored as RootViewModel.SlnType, and exit and error handlers are attached. On exit,
 * App_Exit reads RootViewModel.IsUninstall, which FinishView sets, to decide whether the install
 * folder is removed.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        [DllImport("kernel32.dll", EntryPoint = "WinExec")]
        public static extern uint WinExec(string lpCmdLine, uint uCmdShow);
    
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                // No arguments means no mode to run, so the throw goes straight to the catch,
                // which logs it and kills the process.
                if (null == e.Args || 0 == e.Args.Length) throw new Exception(string.Format("传入参数为空，直接退出"));

                // 临时调试代码 Begin
                System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uninstall.log"), string.Format("参数：{0}", string.Join(" ", e.Args)));
                // 临时调试代码 End

                // 立即执行解压，解压完成后退出
                if (e.Args[0].StartsWith("unzip") && 3 == e.Args.Length)
                {
                    // Example: "unzip pkg.zip modules" extracts BaseDirectory\temp\pkg.zip into
                    // BaseDirectory\modules. With any other argument count, an unzip first
                    // argument falls through to the checks below and ends up as SlnType.
                    DoUnZip(e.Args[1], e.Args[2]);
                    // Every command mode ends by throwing, so the catch writes this message to the
                    // log and kills the process, and the UI setup below never runs.
                    throw new Exception(string.Format("已执行安装解包[{0}]，退出", e.Args[1]));
                }
                // 通知系统刷新图标
                if (e.Args[0].StartsWith("icon"))
                {
                    WinAPIHelper.SHChangeNotify(134217728/*SHCNE_ASSOCCHANGED*/, 8192/*SHCNF_FLUSH*/, IntPtr.Zero, IntPtr.Zero);
                    throw new Exception(string.Format("已执行刷新，退出"));
                }
                // 立即执行安装命令，执行完成后退出
                if (e.Args[0].StartsWith("install") && 2 == e.Args.Length)
                {
                    DoInstall(e.Args[1]);
                    throw new Exception(string.Format("已执行安装[{0}]，退出", e.Args[1]));
                }

                // UninstallCommand accepts only GZB or GTB. Any other value is kept here anyway
                // and is turned down later with an unsupported-parameter message.
                RootViewModel.SlnType = e.Args[0];

                // These handlers are attached only on the UI path, so App_Exit never runs after a
                // command mode.
                Exit += new ExitEventHandler(App_Exit);
                SessionEnding += new SessionEndingCancelEventHandler(App_SessionEnding);

                System.Windows.Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_OnDispatcherUnhandledException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            }
            catch (Exception ex)
            {
                // 临时调试代码 Begin
                System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uninstall.log"), string.Format("{0}：{1}",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),ex.ToString()));
                // 临时调试代码 End

                RootViewModel.IsUninstall = false;
                // Kill ends the process at once without raising Exit, so no folder removal can
                // follow on this path.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        private void DoUnZip(string zipname, string dest)
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            var filename = System.IO.Path.Combine(path, "temp", zipname);
            // A missing temp archive throws, which OnStartup turns into a log entry and a process
            // exit.
            if (!System.IO.File.Exists(filename)) throw new Exception(string.Format("安装临时文件不存在[{0}]", filename));
            ZipHelper.UnZipFile(filename, System.IO.Path.Combine(path, dest));
        }

        /// <summary>
        /// Runs Resource\x86\&lt;name&gt; with /q when that file exists. In a 64-bit process it
        /// then runs Resource\x64\&lt;name&gt; the same way. Each call waits for cmd.exe to finish.
        /// </summary>
        private void DoInstall(string name)
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource");
            var filename = System.IO.Path.Combine(path, "x86", name);
            if (System.IO.File.Exists(filename)) ExecCommand(string.Format("\"{0}\" /q", filename));
            if (Environment.Is64BitProcess)
            {
                filename = System.IO.Path.Combine(path, "x64", name);
                ExecCommand(string.Format("\"{0}\" /q", filename));
            }
        }

        private void InstallVC2015()
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource");
            ExecCommand(string.Format("\"{0}\" /q",System.IO.Path.Combine(path, "vc_2015.x86.exe")));
            if (Environment.Is64BitProcess)
            {
                ExecCommand(string.Format("\"{0}\" /q", System.IO.Path.Combine(path, "vc_2015.x64.exe")));
            }
        }

        /// <summary>
        /// Runs one command line through a hidden cmd.exe. The command goes to standard input with
        /// "&amp;exit" appended, so the shell quits after it. Both output streams are then read to
        /// the end and the process is awaited in finally. Exceptions are caught here and never
        /// reach the caller.
        /// </summary>
        private void ExecCommand(string command)
        {
            string output = "";
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            try
            {
                p.StartInfo.FileName = System.IO.Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.System) , "cmd.exe");
                // Redirecting the standard streams requires UseShellExecute to be false.
                p.StartInfo.UseShellExecute = false;               //是否使用操作系统shell启动
                p.StartInfo.RedirectStandardInput = true;          //接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;         //由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;          //重定向标准错误输出
                p.StartInfo.CreateNoWindow = true;                 //不显示程序窗口                
                p.Start();                                         //启动程序

                p.StandardInput.WriteLine(command + " &exit");     //"&exit"  执行完后退出
                p.StandardInput.AutoFlush = true;
                output = p.StandardOutput.ReadToEnd();             //获取cmd窗口的输出信息

                string errmsg = p.StandardError.ReadToEnd();       //获取cmd窗口的错误信息
                if (!string.IsNullOrEmpty(errmsg)) output = string.Format("EXEC_ERROR：\n{0}", errmsg);
            }
            catch (Exception ex)
            {
                output = string.Format("EXEC_ERROR：\n{0}", ex.ToString());
            }
            finally
            {
                p.WaitForExit();    //等进程执行完退出进程
                p.Close();
            }
        }

        private void App_SessionEnding(Object sender, SessionEndingCancelEventArgs e)
        {
        }

        /// <summary>
        /// After a full removal a hidden cmd deletes this folder. The ping (to the address of the
        /// DelayPingAddress setting, this machine) gives a delay of about 2 s, so this process has exited
        /// and released its files before rd runs.
        /// </summary>
        void App_Exit(object sender, ExitEventArgs e)
        {
            // FinishView sets this true only after removing every top-level package; otherwise the
            // folder is left in place.
            if (RootViewModel.IsUninstall)
            {
                // 删除自己
                var updateStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/C ping " + System.Configuration.ConfigurationManager.AppSettings["DelayPingAddress"] + " -n 3 -w 2000 > Nul & rd /s /q \"" + AppDomain.CurrentDomain.BaseDirectory + "\"");
                updateStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                updateStartInfo.CreateNoWindow = true;
                System.Diagnostics.Process.Start(updateStartInfo);
            }
        }

        private static void DeleteItself()
        {
            string tempName = System.IO.Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\DeleteItself.bat";

            using (System.IO.StreamWriter o = new System.IO.StreamWriter(tempName, false, System.Text.Encoding.Default))
            {
                o.Write(string.Format(":del\r\n del \"{0}\"\r\nif exist \"{0}\" goto del\r\ndel %0\r\n", AppDomain.CurrentDomain.BaseDirectory));
            }

            WinExec(tempName, 0);
        }


        private void App_OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            System.Windows.MessageBox.Show(e.Exception.Message);
            // Marking the exception handled keeps the application running after the message box
            // instead of ending it.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event only reports; the runtime still terminates the process after the message
            // box is closed.
            System.Windows.MessageBox.Show((e.ExceptionObject as Exception).Message);
        }
    }
}
