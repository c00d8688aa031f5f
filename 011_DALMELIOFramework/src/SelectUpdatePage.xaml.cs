using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Asks which update packages to install (view of SelectUpdatePageModel, shown by AutoUpdater).
    /// </summary>
    public partial class SelectUpdatePage : Window
    {
        public SelectUpdatePage()
        {
            InitializeComponent();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
