/*
 * Drives the start page, which offers new, open and recently used solutions. The page model lists
 * recent files ending in .GTB7. Double-clicking one, or choosing a file in the open dialog, goes
 * through OpenSln. OpenSln refuses a file that SearchOpenedProcess reports as open, then shows a
 * waiting page and opens the solution through SlnService. Afterwards it installs the workbench and
 * title, or restores the previous page on failure. New replaces the page with the
 * NewBidSolutionStep form.
 */
using DALMELIO.Framework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// StartUp.xaml 的交互逻辑
    /// </summary>
    public partial class StartUp : DALMELIO.Framework.Page
    {
        public StartUp()
        {
            InitializeComponent();
            DataContext = new StartUpPageModel();
        }

        // 响应对象事件
        void RecentlyUsedSlnsMouseDoubleClick(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The action is logged before the item is checked, so it is recorded even when
                // nothing opens.
                ServiceManager.GuxLogFrameworkAction(FnSort.软件启动页_打开最近文件);
                // A source that is not a ListBoxItem, or content that is not a string, yields null
                // and nothing opens.
                var slnName = (e.Source as ListBoxItem)?.Content as string;
                if (String.IsNullOrEmpty(slnName)) return;
                (DataContext as DALMELIO.Bidder.StartUpPageModel)?.OpenSln(slnName);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }

    public class StartUpPageModel
    {
        public List<string> RecentlyUsedSlns { get; set; }
        public StartUpPageModel()
        {
            // EndsWith here is case-sensitive, so only names ending exactly in .GTB7 are listed;
            // the list is read once, when the page model is built.
            RecentlyUsedSlns = DALMELIO.Framework.RecentlyLogHelper.Solution.GetRecentlyFiles().Where(p => p.EndsWith(".GTB7")).ToList();
        }
        /// <summary>
        /// Expression-bodied, so every read returns a new RelayCommand around the same handler.
        /// </summary>
        public RelayCommand NewCommand => new RelayCommand(NewHandler);

        void NewHandler(object sender)
        {
            try
            {
                // Created with OnlyNew false, so the form's close command comes back to this start
                // page.
                ServiceManager.MainWindowModel.MainPad = new NewBidSolutionStep();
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
                var dig = new OpenFileDialog() { Filter = "GEB7工程|*.GTB7" };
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

        public void OpenSln(string file)
        {
            //先查询此文件是否已经被打开了
            if (ServiceManager.SearchOpenedProcess(file) != null)
            {
                DALMELIO.Framework.GMessageHelper.ShowWarningInfo("工程文件已经打开");
                return;
            }
            // Kept so the catch below can restore it if opening fails.
            var last = ServiceManager.MainWindowModel.MainPad;
            ServiceManager.MainWindowModel.MainPad = new DALMELIO.Framework.InitWaitingPage();
            DALMELIO.Framework.GTasker.Run(() => {

                try
                {
                    ServiceManager.SlnService.OpenSln(file);
                    // The title joins the region's 软件标题 and the file path; it and the workbench
                    // change only after OpenSln returns without throwing.
                    ServiceManager.MainWindowModel.Title = string.Format("{0}      {1}", ServiceManager.Region.软件标题, file);
                    ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                    ServiceManager.GuxLogFrameworkAction(FnSort.打开工程);

                }
                catch (Exception ex)
                {
                    //恢复原本的界面
                    ServiceManager.MainWindowModel.MainPad = last;
                    ServiceManager.LogAndShow(ex);
                }
            }, true);
        }
    }
}
