using DALMELIO.Framework;
using System.Windows;

namespace DALMELIO.Viewer
{
    /// <summary>
    /// Start of the bid viewer: logger and add-ins, shell window, platform, then the file given
    /// on the command line (001/006 start it with the bid file) or the viewer page.
    /// </summary>
    public partial class App : GApplication
    {
        protected override void Initialize()
        {
            ServiceManager.InitGux(ESolutionSort.标书查看);
        }

        protected override Window CreateShell()
        {
            return new MainWindow();
        }

        protected override void OnInitialized()
        {
            ServiceManager.Init(ESolutionSort.标书查看);
            if (Args.Length > 0)
                ServiceManager.WorkBenchService.OpenFileOnStartup(Args[0]);
            else
                ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
        }
    }
}
