/*
 * Code-behind for a navigation tree page that, once loaded, opens the first top-level menu entry
 * that has no children and has a page model. After that page opens, the model's UpdateExpr runs
 * and then ServiceManager.UpdateWorkBench.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// NavTreeMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class NavTreeMainPage : UserControl
    {
        public NavTreeMainPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                NavTreeMainPageModel mdl = this.DataContext as NavTreeMainPageModel;

                if (mdl != null)
                {
                    // Only the top-level NavTree entries are scanned. A page nested under a parent
                    // entry is not opened here, and if no entry qualifies, nothing opens.
                    foreach (NavMenu item in mdl.NavTree)
                    {
                        if (!item.HasItems && item.PageModel != null)
                        {
                            mdl.OpenNavPage(item);

                            mdl.UpdateExpr();
                            ServiceManager.UpdateWorkBench();

                            // Stops after the first match so only one page is opened.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }

        }
    }
}
