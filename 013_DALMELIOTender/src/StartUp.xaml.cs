/*
 * Start page whose double-click on a recent-solution list item logs the action and opens that
 * item's text as a solution path through StartUpPageModel; items without string content are
 * ignored, and errors are logged and shown.
 */
using DALMELIO.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;

namespace DALMELIO.Tender
{
    public partial class StartUp : DALMELIO.Framework.Page
    {
        public StartUp()
        {
            InitializeComponent();
            this.DataContext = new StartUpPageModel();
        }

        #region event handlers
        private void RecentlyUsedSlnsMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ServiceManager.GuxLogFrameworkAction(FnSort.启动历史工程新建);
                var path = (e.Source as ListBoxItem)?.Content as string;
                if (!string.IsNullOrEmpty(path))
                    (this.DataContext as StartUpPageModel)?.OpenSln(path);
            }
            catch (Exception err)
            {
                ServiceManager.LogAndShow(err);
            }
        }
        #endregion
    }
}
