/*
 * Shows a notice window whose content is the model's browser control, placed into the window's
 * host once the window loads. The window closes only through the OK button, because any close is
 * cancelled while DialogResult is still unset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// MessagePage.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePage : Window
    {
        public MessagePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The notice is HTML in the model's WinForms browser, which shows only inside the host.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var model = this.DataContext as MessagePageModel;
                // When DataContext is not a MessagePageModel, the host stays empty and no
                // exception is raised.
                if (model != null) host.Child = model.Browser;
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // A title-bar close or Alt+F4 leaves DialogResult null and is refused.
                // btn_OK_Click sets it to true first, so its Close goes through.
                if (!DialogResult.HasValue) e.Cancel = true;
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
