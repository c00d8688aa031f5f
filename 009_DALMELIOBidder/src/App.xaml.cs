using DALMELIO.Framework;
using System.Windows;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// Start of the bidder: logger and add-ins first, then the shell window, then the platform,
    /// then the page the command line asks for (-new, a project file, or the start page).
    /// </summary>
    public partial class App : GApplication
    {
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
            if (Args.Length > 0 && Args[0] == "-new")
                ServiceManager.MainWindowModel.MainPad = new NewBidSolutionStep(true);
            else if (Args.Length > 0)
                ServiceManager.WorkBenchService.OpenSlnOnStartup(Args[0]);
            else
                ServiceManager.MainWindowModel.MainPad = new StartUp();
        }
    }
}
