using DALMELIO.Framework;
using System;
using System.Windows;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// Start of the bidder: logger and add-ins first, then the shell window, then the platform,
    /// then the page the command line asks for (-new, a project file, or the start page).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                ServiceManager.InitGux(ESolutionSort.投标);
                new MainWindow().Show();
                ServiceManager.Init(ESolutionSort.投标);
                if (e.Args.Length > 0 && e.Args[0] == "-new")
                    ServiceManager.MainWindowModel.MainPad = new NewBidSolutionStep(true);
                else if (e.Args.Length > 0)
                    ServiceManager.WorkBenchService.OpenSlnOnStartup(e.Args[0]);
                else
                    ServiceManager.MainWindowModel.MainPad = new StartUp();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                ServiceManager.QuitWithoutDelay();
            }
        }
    }
}
