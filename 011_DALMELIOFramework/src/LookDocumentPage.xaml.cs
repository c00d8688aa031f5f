/*
 * Code-behind for a document-viewing page that asks its LookDocumentPageModel to open the file
 * once the page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// LookDocumentPage.xaml 的交互逻辑
    /// </summary>
    public partial class LookDocumentPage : UserControl
    {
        public LookDocumentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OpenFile runs only when DataContext is a LookDocumentPageModel; any other context does
        /// nothing. Exceptions are logged and shown rather than rethrown.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LookDocumentPageModel mdl = this.DataContext as LookDocumentPageModel;

                if (mdl != null)
                {
                    mdl.OpenFile();
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }

        }
    }
}
