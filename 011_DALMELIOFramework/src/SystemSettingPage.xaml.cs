/*
 * Code-behind for the system settings dialog. On load it registers the page model's error count
 * with GNotifyManager. OK saves through the model and closes with a true result, and Cancel closes
 * with false. The closing handler blocks any close that leaves DialogResult unset; once a close
 * goes ahead, the listener registered on load is removed through the stored link.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class SystemSettingPage : Window
    {
        string RegistLink = "";
        public SystemSettingPage()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cast to the base WpfPageModel so any page model's SumErrorCount can be polled;
                // if the DataContext is not one, RegistLink stays empty.
                var pagemodel = this.DataContext as WpfPageModel;
                if (pagemodel != null)
                    RegistLink = GNotifyManager.RegistListener(() => { return pagemodel.SumErrorCount(); }, () => { }, false);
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
                var pagemodel = this.DataContext as SystemSettingPageModel;
                if (pagemodel != null)
                {
                    pagemodel.SaveSettingToIni();
                    GMessageHelper.ShowSuccessInfo("设置成功！");
                }

                // DialogResult is set before Close so Window_Closing finds a value and lets the
                // window close. If saving throws, this step is skipped and the dialog stays open.
                this.DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                Close();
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
                // An unset DialogResult means neither button was used, e.g. the title-bar close
                // button, so the close is cancelled.
                if (!DialogResult.HasValue) e.Cancel = true;
                // Runs only when closing goes ahead, so validation stops polling once the window
                // is gone.
                if (!e.Cancel) GNotifyManager.UnRegistListener(RegistLink);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
