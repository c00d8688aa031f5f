using DALMELIO.Framework;
using System;
using System.Windows;

namespace DALMELIO.Tender
{
    /// <summary>
    /// Start of the tender program, in the bidder's order: logger and add-ins, shell window,
    /// platform, then -new, a project file, or the start page.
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
            ServiceManager.InitGux(ESolutionSort.招标);
        }

        protected override Window CreateShell()
        {
            return new MainWindow();
        }

        protected override void OnInitialized()
        {
            ServiceManager.Init(ESolutionSort.招标);
            if (args.Length > 0 && args[0] == "-new")
                ServiceManager.MainWindowModel.MainPad = new NewTenderSolution(true);
            else if (args.Length > 0)
                ServiceManager.WorkBenchService.OpenSlnOnStartup(args[0]);
            else
                ServiceManager.MainWindowModel.MainPad = new StartUp();
        }
    }
}
