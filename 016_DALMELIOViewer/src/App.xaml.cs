using DALMELIO.Framework;
using System;
using System.Windows;

namespace DALMELIO.Viewer
{
    /// <summary>
    /// Start of the bid viewer: logger and add-ins, shell window, platform, then the file given
    /// on the command line (001/006 start it with the bid file) or the viewer page.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                ServiceManager.InitGux(ESolutionSort.标书查看);
                new MainWindow().Show();
                ServiceManager.Init(ESolutionSort.标书查看);
                if (e.Args.Length > 0)
                    ServiceManager.WorkBenchService.OpenFileOnStartup(e.Args[0]);
                else
                    ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                ServiceManager.QuitWithoutDelay();
            }
        }
    }
}
