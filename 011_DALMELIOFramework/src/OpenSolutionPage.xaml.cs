/*
 * Code-behind for a page listing recently used solutions: it builds its own page model as the data
 * context, and a double-clicked list item whose content is a non-empty string is passed to the
 * model to open, with any exception logged rather than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// OpenSolutionPage.xaml 的交互逻辑
    /// </summary>
    public partial class OpenSolutionPage : UserControl
    {
        public OpenSolutionPageModel Model { get; set; }
        public OpenSolutionPage()
        {
            InitializeComponent();
            // Model construction reads the current solution and work pad, so it runs again each
            // time a page is created.
            Model = new OpenSolutionPageModel();
            this.DataContext = Model;
        }

        private void RecentlyUsedSlnsMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = e.Source as ListBoxItem;
                if (item != null && item.Content is string)
                {
                    var content = item.Content as string;
                    if (!string.IsNullOrEmpty(content))
                    {
                        this.Model.OpenSolution(content);
                    }
                }
            }catch(Exception ex) { ServiceManager.LoggerFacade.Error(ex); }
        }
    }
}
