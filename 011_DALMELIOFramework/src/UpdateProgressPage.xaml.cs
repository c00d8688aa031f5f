/*
 * Confirms applying an update. On OK it warns if other processes with the same name are running,
 * quits at once when ServiceManager.RModule is null, and otherwise logs the save choice for a
 * loaded project, closes the solution, then saves it and quits inside a progress-bar task. The
 * saving flag turns later OK clicks into no-ops once that path starts, and the error button just
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// UpdateProgressPage.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateProgressPage : Window
    {
        /// <summary>
        /// Set once the save-and-quit path begins and never reset, so every later OK click returns
        /// at once.
        /// </summary>
        private bool saving = false;
        public UpdateProgressPage()
        {
            InitializeComponent();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (saving)
                {
                    return;
                }
                // Hidden to block further clicks. It is shown again only if an exception reaches
                // the outer catch.
                pnl_OK.Visibility = Visibility.Collapsed;
                var current = Process.GetCurrentProcess();
                foreach (var p in Process.GetProcessesByName(current.ProcessName))
                {
                    // The current process matches its own name, so it is skipped. One warning is
                    // enough, hence the break, and the update still continues afterwards.
                    if (p.Id != current.Id)
                    {
                        GMessageHelper.ShowWarningInfo("检测到软件打开了多个文件，需关闭才能应用新版本！");
                        break;
                    }
                }
                if (ServiceManager.RModule == null)
                {
                    ServiceManager.QuitWithoutDelay();
                    return;
                }
                saving = true;
                // Logged only when a project is loaded, recording that it will be saved for the
                // update.
                if (ServiceManager.SlnService.CurrentSln.IsLoaded) ServiceManager.GuxLogFrameworkAction(FnSort.软件关闭_是否保存工程, new Dictionary<string, string>() { { "更新是否保存工程", true.ToString() } });
                this.DialogResult = true;
                ServiceManager.SlnService.CloseSln();
                var tsker = new ProgressBarTasker("保存工程", 10) { ConsumingTime = 20 };
                tsker.StartAsync(() =>
                {
                    try
                    {
                        ServiceManager.SlnService.SaveSln();
                        ServiceManager.QuitWithoutDelay();
                    }
                    catch (Exception ex)
                    {
                        // Failures inside the task are handled here, so the outer catch never sees
                        // them and pnl_OK stays hidden.
                        ServiceManager.LogAndShow(ex);
                    }
                }, true);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                pnl_OK.Visibility = Visibility.Visible;
            }
        }

        private void btn_Err_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Dismisses the update without the process check, logging or saving.
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
