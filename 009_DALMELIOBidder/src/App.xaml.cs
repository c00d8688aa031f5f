using DALMELIO.Framework;
using System;
using System.Windows;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// Start of the bidder: logger and add-ins first, then the shell window, then the platform,
    /// then the page the command line asks for (-new, a project file, or the start page).
    /// </summary>
    public partial class App : GApplication
    {
        string[] args = new string[0];

        protected override void OnStartup(StartupEventArgs e)
        {
            args = e.Args;
            try
            {
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                ServiceManager.QuitWithoutDelay();
            }
        }

        protected override void Initialize()
        {
            ServiceManager.InitGux(ESolutionSort.投标);
        }

        protected override Window CreateShell()
        {
            return new MainWindow();
        }

        protected override void OnInitialized()
        {
            ServiceManager.Init(ESolutionSort.投标);
            if (args.Length > 0 && args[0] == "-new")
                ServiceManager.MainWindowModel.MainPad = new NewBidSolutionStep(true);
            else if (args.Length > 0)
                ServiceManager.WorkBenchService.OpenSlnOnStartup(args[0]);
            else
                ServiceManager.MainWindowModel.MainPad = new StartUp();
        }
    }
}
