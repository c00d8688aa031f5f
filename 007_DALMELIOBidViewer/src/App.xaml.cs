/*
 * Starts the viewer and records a file passed as the first command-line argument in the shared
 * options. If another process with the same name has a main window whose title contains that path,
 * it brings that window forward and asks this application to shut down. It then creates the main
 * window: queued on the dispatcher when a file is given, or at once with no file. It also hooks
 * the exit, session-ending and unhandled-exception handlers. On exit, add-ins are unloaded before
 * the process is killed.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.WinAPI;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace DALMELIO.BidViewer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The PDFX provider is registered before any window exists, so documents of that type
            // can be resolved when the main window opens a file.
            DocumentHelper.AddProvider(Core.Documents.DocType.PDFX, new PdfxDocumentProvider());
            // File.Exists is false for a missing or unreadable path, so a bad argument leaves the
            // input file unset and falls through to an empty main window.
            if (e.Args.Length != 0 && File.Exists(e.Args[0]))
            {
                GEB7ServiceManager.OptionsService.options.InputFile = e.Args[0];
            }

            if (e.Args.Length != 0 && e.Args[0] != null && File.Exists(e.Args[0].ToString()))
            {
                // The result includes the current process, so more than one match is needed for
                // another instance to exist.
                var procMon = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                if (procMon != null&&procMon.Count() > 1)
                {
                    foreach (var process in procMon)
                    {
                        // An instance is matched only when its main window title contains the full
                        // argument path, so a second launch of the same file reuses that window.
                        if (process.MainWindowTitle.Contains(e.Args[0].ToString()))
                        {
                            User32.SwitchToThisWindow(process.MainWindowHandle, true);
                            Shutdown();
                            break;
                        }
                    }
                }
            }
            if (e.Args.Length != 0 && e.Args[0] != null && File.Exists(e.Args[0].ToString()))
            {
                // Window creation with a file is queued with BeginInvoke and runs only once the
                // dispatcher processes its queue, after OnStartup has finished registering
                // handlers.
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    MainWindow _mainWindow = new MainWindow(e.Args[0].ToString());
                    MainWindow = _mainWindow;
                    _mainWindow.Show();
                }));
            }
            else
            {
                MainWindow _mainWindow = new MainWindow();
                MainWindow = _mainWindow;
                _mainWindow.Show();
            }
            base.OnStartup(e);
            Exit += new ExitEventHandler(App_Exit);

            SessionEnding += new SessionEndingCancelEventHandler(App_SessionEnding);
            // The UI-thread handler can mark exceptions handled, while the AppDomain handler only
            // sees exceptions from other threads.
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_OnDispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// Kills every process with the same name except this one, identified by process Id; any
        /// failure, such as access denied, is swallowed.
        /// </summary>
        private void KillApp()
        {
            try
            {
                //关闭其他运行实例
                Process[] proceses = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                if (proceses != null)
                {
                    int currentId = Process.GetCurrentProcess().Id;
                    foreach (Process proc in proceses)
                    {
                        if (proc.Id != currentId)
                            proc.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
        }

        /// <summary>
        /// App退出事件
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            GEB7ServiceManager.UnLoadAddins();
            Current.Shutdown();
            // Kill ends the process even if foreground threads or add-in resources are still alive
            // after Shutdown.
            Process.GetCurrentProcess().Kill();
        }

        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                System.Windows.MessageBox.Show("发生未知异常，操作停止！");
                // Setting Handled stops WPF from terminating the application, so the user sees the
                // message and the UI keeps running.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("Warning!!!不可恢复的UI线程全局异常", ex);
                System.Windows.MessageBox.Show("应用程序发生不可恢复的异常，将要退出！");
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // This event has no Handled flag, so the message box is only a notice and cannot
                // keep the runtime from ending the process.
                if (e.ExceptionObject is Exception)
                {
                    System.Windows.MessageBox.Show("发生未知异常，操作停止！");
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("Warning!!!不可恢复的非UI线程全局异常:", ex);
                System.Windows.MessageBox.Show("应用程序发生不可恢复的异常，将要退出！");
            }
        }
    }
}
