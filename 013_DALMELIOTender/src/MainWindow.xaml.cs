using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DALMELIO.Tender
{
    /// <summary>
    /// Shell window of the tender program, as the bidder's: publishes 011's main window model and
    /// asks to save the project on close.
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            ServiceManager.MainWindowModel = new MainWindowPageModel { Title = "电子招标文件编制软件" };
            DataContext = ServiceManager.MainWindowModel;
            ServiceManager.MainWindow = this;
        }

        bool saving = false;
        private void MainFrom_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // While a save runs, every further close is cancelled so the save is not cut
                // short.
                if (saving)
                {
                    e.Cancel = true;
                    return;
                }
                // The box starts checked only when a project is loaded; the dialog can change
                // saveSln through ref.
                var saveSln = ServiceManager.SlnService.CurrentSln.IsLoaded;
                if (!GMessageHelper.QuestionWithSave("软件正在退出，确定关闭？", ref saveSln))
                {
                    e.Cancel = true;
                    return;
                }
                // The exit is logged only when a project is loaded.
                if (ServiceManager.SlnService.CurrentSln.IsLoaded)
                    ServiceManager.GuxLogFrameworkAction(FnSort.软件退出,
                        new Dictionary<string, string>() { { "是否保存工程", saveSln.ToString() } });
                if (!saveSln)
                {
                    ServiceManager.QuitWithoutDelay();
                    return;
                }
                // The close is cancelled here; the program quits later through QuitWithoutDelay
                // once the save succeeds.
                e.Cancel = true;
                saving = true;
                // The project is closed before it is saved in the background.
                ServiceManager.SlnService.CloseSln();
                new ProgressBarTasker("保存工程", 10) { ConsumingTime = 20 }.StartAsync(() =>
                {
                    try
                    {
                        ServiceManager.SlnService.SaveSln();
                        saving = false;
                        ServiceManager.QuitWithoutDelay();
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogAndShow(ex);
                    }
                    finally
                    {
                        // Cleared also when saving fails, so the user can try to close again.
                        saving = false;
                    }
                }, true);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the window closes unless Cancel was already set.
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
