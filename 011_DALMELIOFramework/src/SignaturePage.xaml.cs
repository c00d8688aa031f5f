/*
 * Code-behind for a signing page that puts the model's Browser control into the host and opens the
 * file when loaded, then closes it when unloaded. The model is read from DataContext at load time
 * and kept in a field, so Unloaded reaches the same instance even if DataContext changes later.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// SignaturePage.xaml 的交互逻辑
    /// </summary>
    public partial class SignaturePage : UserControl
    {
        public SignaturePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays null if DataContext was not a SignaturePageModel at load time, and then Unloaded
        /// does nothing.
        /// </summary>
        SignaturePageModel pagemodel = null;

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                pagemodel = this.DataContext as SignaturePageModel;

                if (null != pagemodel)
                {
                    // The WinForms signing control is placed in the host first: OpenFile binds
                    // the signing component to its window handle.
                    host.Child = pagemodel.Browser;
                    pagemodel.OpenFile();
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }

        }

        /// <summary>
        /// CloseFile pairs with the OpenFile call in Page_Loaded. WPF can raise Loaded and Unloaded
        /// more than once, for example when the page is removed and added again, so each pair
        /// repeats.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != pagemodel)
                {
                    pagemodel.CloseFile();
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
