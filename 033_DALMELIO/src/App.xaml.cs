using System.Windows;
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
            StartOptions.Parse(e.Args, GEB7ServiceManager.OptionsService.options);
            GEB7ServiceManager.LaunchAddins();

            var window = new MainWindow();
            MainWindow = window;
            window.Show();
        }
    }
}
