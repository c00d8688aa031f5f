using DALMELIO.Framework;
using System;
using System.ComponentModel;

namespace DALMELIO.Viewer
{
    /// <summary>
    /// Shell window of the viewer, bound to 011's main window model (the title the viewer's own
    /// older model carried).
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            ServiceManager.MainWindowModel = new MainWindowPageModel { Title = "电子标书查看工具" };
            DataContext = ServiceManager.MainWindowModel;
            ServiceManager.MainWindow = this;
        }

        private void MainFrom_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                ServiceManager.QuitWithoutDelay();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
