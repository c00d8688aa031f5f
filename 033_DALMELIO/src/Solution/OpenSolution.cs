/*
 * Code-behind for the open-project view. A project opens either by double-clicking an entry in the
 * recently used list or by browsing for a file. Both ways build an 打开 task with the path and the
 * app versions derived from that path, pass it to LaunchHelper.ExecuteByVers, and on any exception
 * log the path and show the message.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls;
using DALMELIO.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Solution
{
    /// <summary>
    /// OpenSolution.xaml 的交互逻辑
    /// </summary>
    public partial class OpenSolution : UserControl
    {
        public OpenSolution()
        {
            InitializeComponent();
            Model = new SolutionModel();
            DataContext = Model;
        }

        public SolutionModel Model { get; set; }

        private void RecentlyUsedSlnsMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // The path is declared outside the try so the catch can include it in the log.
            var strRecentlyUsedPath = "";
            try
            {
                // Only a ListBoxItem source is handled, and its Content is taken as the path
                // string. A double-click that comes from another element does nothing.
                var list = e.Source as ListBoxItem;
                if (null != list)
                {
                    strRecentlyUsedPath = list.Content as string; //文件名称             
                    LaunchHelper.ExecuteByVers(new ArgsTask
                    {
                        Task = "打开",
                        SlnPath = strRecentlyUsedPath,
                        AppVers = LaunchHelper.AppVers(strRecentlyUsedPath)
                    });
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error($"打开[{strRecentlyUsedPath}]", ex);
                Core.Controls.MessageBox.MessageInfo.ShowFailInfo("打开失败，" + ex.Message);
            }
        }
        /// <summary>
        /// 打开工程
        /// </summary>
        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is created before the try so the catch can log whatever FileName it
            // holds.
            var openFileDialog = new OpenFileDialog();
            try
            {
                // The filter follows the current solution type: 招标 solutions open .GZB7 files, and
                // all others open .GTB7 files.
                openFileDialog.Filter =
                    GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标
                    ? "GEB7工程|*.GZB7"
                    : "GEB7工程|*.GTB7";
                if (openFileDialog.ShowDialog() == true)
                {
                    LaunchHelper.ExecuteByVers(new ArgsTask
                    {
                        Task = "打开",
                        SlnPath = openFileDialog.FileName,
                        AppVers = LaunchHelper.AppVers(openFileDialog.FileName)
                    });
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Error($"打开[{openFileDialog.FileName}]", ex);
                Core.Controls.MessageBox.MessageInfo.ShowFailInfo("打开失败，" + ex.Message);
            }
        }
    }
}
