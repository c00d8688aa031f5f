/*
 * Sets up the shared main-window model, publishes it and this window through ServiceManager, and
 * handles the window's closing request. On close, the user confirms quitting and whether to save a
 * loaded solution. Without saving, the application quits at once. With saving, the close is
 * cancelled, the solution is closed, and saving is handed to a progress tasker whose action quits
 * once SaveSln succeeds. The saving flag refuses further close attempts while that save is
 * pending.
 */
using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            // The model is created before anything else reads ServiceManager.MainWindowModel; the
            // pages in this document change what the window shows by replacing its MainPad and
            // Title.
            ServiceManager.MainWindowModel = new MainWindowPageModel { Title = "电子投标文件编制软件" };
            ServiceManager.MainWindowModel.MainPad = new DALMELIO.Framework.InitWaitingPage();
            DataContext = ServiceManager.MainWindowModel;
            ServiceManager.MainWindow = this;
        }

        /// <summary>
        /// Set while the save started by the closing handler is pending; the finally block resets
        /// it whether SaveSln succeeds or throws.
        /// </summary>
        bool saving = false;
        private void MainFrom_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // A second close request during the save is refused, keeping the window open until
                // the save action ends.
                if (saving)
                {
                    e.Cancel = true;

                    return;
                }
                // saveSln starts true only when a solution is loaded and is passed by ref, so the
                // dialog both receives the default and returns the user's choice.
                var saveSln = ServiceManager.SlnService.CurrentSln.IsLoaded;

                if (!GMessageHelper.QuestionWithSave("软件正在退出，确定关闭？", ref saveSln))
                {
                    e.Cancel = true;

                    return;
                }

                if (ServiceManager.SlnService.CurrentSln.IsLoaded)
                    ServiceManager.GuxLogFrameworkAction(FnSort.软件退出,
                        new Dictionary<string, string>() { { "是否保存工程", saveSln.ToString() } });

                if (saveSln)
                {
                    // The close is cancelled here because quitting happens inside the tasker
                    // action, only after SaveSln returns.
                    e.Cancel = true;


                    saving = true;
                    ServiceManager.SlnService.CloseSln();
                    var task = new DALMELIO.Framework.ProgressBarTasker("保存工程", 10)
                    {
                        ConsumingTime = 20
                    };
                    task.StartAsync(() =>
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
                            saving = false;
                        }
                    }, true
);


                }
                else
                    ServiceManager.QuitWithoutDelay();
            }
            catch (Exception ex)
            {
                // Failures here are only logged, not shown to the user.
                DALMELIO.Framework.ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
