/*
 * Main window of the uninstaller. The constructor builds a RootViewModel, which reads the
 * installed modules, and makes it the DataContext. The window can be dragged by its background and
 * closes from the close button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 卸载主窗口
    /// </summary>
    public partial class MainWindow : Window
    {
        RootViewModel model;
        public MainWindow()
        {
            this.InitializeComponent();
            model = new RootViewModel();
            this.DataContext = model;
        }

        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
