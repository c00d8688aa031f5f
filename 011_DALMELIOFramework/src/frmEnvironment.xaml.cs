/*
 * Lists the environment check results and decides whether the program continues. Quit, or closing
 * through the title bar, ends the program in Window_Closing, because isquit starts as true. Only
 * Cancel, once the user accepts losing the failed features, clears the flag so that the window
 * closes without exiting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace DALMELIO.Framework
{
    public partial class frmEnvironment : Window
    {
        /// <summary>
        /// Kept so that Cancel can name the checks that failed.
        /// </summary>
        List<EnvironmentResult> results = null;
        //是否点击退出、取消
        bool isquit = true;
        public frmEnvironment(List<EnvironmentResult> list)
        {
            InitializeComponent();
            results = list;
            txt_ErrorMsg.Text = "环境检测不通过，请修复后再重启软件！";
            list_Environment.ItemsSource = list;
        }

        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isquit = true;
                Close();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //找到控制失败的功能
                var names = results.Where(p => !p.Result).Select(p => p.Name);
                if (GMessageHelper.Question(string.Format("{0} 功能将无法正常使用，确定忽略吗？", string.Join("、", names))))
                {
                    isquit = false;
                    Close();
                }
            }

            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Runs for every way of closing the window, whether Quit, Cancel or the title bar,
                // so the flag is checked here.
                if (isquit) ServiceManager.QuitWithoutDelay();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
        }
    }
}
