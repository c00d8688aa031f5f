using System;
using System.Windows;
using System.Windows.Threading;
using DALMELIO.Core;

namespace DALMELIO
{
    /// <summary>
    /// Start of the GEB7 shell: reads the command line into the options service, loads the common
    /// add-ins (&lt;base&gt;\addins) and runs their launch commands (their providers, e.g. security,
    /// are needed by the new-bid page), then shows the main window. A project's add-ins are run
    /// again and its navigation and toolbar built when it opens (GEB7Sln.InitAddins).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += App_OnDispatcherUnhandledException;
            StartOptions.Parse(e.Args, GEB7ServiceManager.OptionsService.options);
            GEB7ServiceManager.LaunchAddins();

            var window = new MainWindow();
            MainWindow = window;
            window.Show();
        }

        /// <summary>
        /// As BidViewer's App: an exception on the UI thread (the messages the code throws for the user among them) is
        /// shown and the shell goes on; when the main window could not be built and shown, the shell ends after the message.
        /// </summary>
        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            GEB7Logger.Error("App_OnDispatcherUnhandledException", e.Exception);
            try
            {
                System.Windows.MessageBox.Show(e.Exception.Message);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("Warning!!!不可恢复的UI线程全局异常", ex);
                System.Windows.MessageBox.Show("应用程序发生不可恢复的异常，将要退出！");
            }
            if (MainWindow == null || !MainWindow.IsVisible)
            {
                Shutdown();
            }
        }
    }
}
