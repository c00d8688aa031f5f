/*
 * Hosts another UserControl inside a wrapper view. The given control is stored as Content on a
 * small view model, which becomes the DataContext, so the wrapper's XAML can present it through
 * binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// UserControlWrap.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlWrap : UserControl
    {
        private Model model;

        public UserControlWrap(UserControl content)
        {
            InitializeComponent();
            model = new Model(content);
            
            this.DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Content raises change notification through SetProperty, so replacing it after
        /// construction updates the binding.
        /// </summary>
        public class Model:ViewModel
        {
            private UserControl _content;
            public UserControl Content
            {
                get { return _content; }
                set { SetProperty(ref _content, value); }
            }

            public Model(UserControl content)
            {
                Content = content;
            }
            
        }
    }
}
