using DALMELIO.Framework;
using System.Windows;

namespace DALMELIO.Tender
{
    /// <summary>
    /// Start of the tender program, in the bidder's order: logger and add-ins, shell window,
    /// platform, then -new, a project file, or the start page.
    /// </summary>
    public partial class App : GApplication
    {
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
            if (Args.Length > 0 && Args[0] == "-new")
                ServiceManager.MainWindowModel.MainPad = new NewTenderSolution(true);
            else if (Args.Length > 0)
                ServiceManager.WorkBenchService.OpenSlnOnStartup(Args[0]);
            else
                ServiceManager.MainWindowModel.MainPad = new StartUp();
        }
    }
}
