/*
 * Creates an HtmlModel, places its Browser in the XAML host and binds to the model;
 * InitializeComponent runs first so that host exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Html
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : UserControl
    {
        public HtmlModel Model;
        public Main()
        {
            InitializeComponent();
            Model = new HtmlModel();
            host.Child = Model.View;
            this.DataContext = this.Model;
        }
    }
}
