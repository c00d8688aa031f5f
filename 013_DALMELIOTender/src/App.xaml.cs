using DALMELIO.Framework;
using System;
using System.Windows;

namespace DALMELIO.Tender
{
    /// <summary>
    /// Start of the tender program, in the bidder's order: logger and add-ins, shell window,
    /// platform, then -new, a project file, or the start page.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                ServiceManager.InitGux(ESolutionSort.招标);
                new MainWindow().Show();
                ServiceManager.Init(ESolutionSort.招标);
                if (e.Args.Length > 0 && e.Args[0] == "-new")
                    ServiceManager.MainWindowModel.MainPad = new NewTenderSolution(true);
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
