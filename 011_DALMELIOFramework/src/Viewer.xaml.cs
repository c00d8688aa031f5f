/*
 * Window that builds its XAML content and maximizes the MainFrom element.
 */
using System.Windows;

namespace DALMELIO.Framework
{
    public partial class Viewer : Window
    {

        public Viewer()
        {
            InitializeComponent();
            MainFrom.WindowState = WindowState.Maximized;
        }
    }
}
