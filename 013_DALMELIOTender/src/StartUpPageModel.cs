using DALMELIO.Framework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALMELIO.Tender
{
    /// <summary>
    /// Start page model of the tender program: the recent tender projects (.GZB7), a new project and
    /// opening one. Same as the bidder's, which lists .GTB7.
    /// </summary>
    public class StartUpPageModel
    {
        public List<string> RecentlyUsedSlns { get; set; }

        public StartUpPageModel()
        {
            RecentlyUsedSlns = RecentlyLogHelper.Solution.GetRecentlyFiles().Where(p => p.EndsWith(".GZB7")).ToList();
        }

        public RelayCommand NewCommand => new RelayCommand(NewHandler);

        void NewHandler(object sender)
        {
            try
            {
                ServiceManager.MainWindowModel.MainPad = new NewTenderSolution();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        public RelayCommand OpenCommand => new RelayCommand(OpenHandler);

        void OpenHandler(object sender)
        {
            try
            {
                var dig = new OpenFileDialog() { Filter = "GEB7工程|*.GZB7" };
                if (dig.ShowDialog() == true)
                {
                    ServiceManager.GuxLogFrameworkAction(FnSort.软件启动页_打开工程文件夹);
                    OpenSln(dig.FileName);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Opens a project file in the background with the waiting page shown, restoring the
        /// previous page if opening fails.
        /// </summary>
        public void OpenSln(string file)
        {
            if (ServiceManager.SearchOpenedProcess(file) != null)
            {
                GMessageHelper.ShowWarningInfo("工程文件已经打开");
                return;
            }
            var last = ServiceManager.MainWindowModel.MainPad;
            ServiceManager.MainWindowModel.MainPad = new InitWaitingPage();
            GTasker.Run(() =>
            {
                try
                {
                    ServiceManager.SlnService.OpenSln(file);
                    ServiceManager.MainWindowModel.Title = string.Format("{0}      {1}", ServiceManager.Region.软件标题, file);
                    ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                }
                catch (Exception ex)
                {
                    ServiceManager.MainWindowModel.MainPad = last;
                    ServiceManager.LogAndShow(ex);
                }
            }, true);
        }
    }
}
