/*
 * Stores a callback and message text at construction. The Loaded handlers have empty bodies, and
 * OnComplate removes the control through the Close extension.
 */
using DALMELIO.Themes.Controls.MessageBox;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : System.Windows.Controls.UserControl
    {
        private System.Action action;
        private string msg;
        public Loading(System.Action callback, string msg)
        {
            this.InitializeComponent();
            action = callback;
            this.msg = msg;
        }

        private void StackPanel_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Has the AsyncCallback signature, so it can be passed as an asynchronous completion
        /// callback, and it closes the control when invoked.
        /// </summary>
        private void OnComplate(System.IAsyncResult ar)
        {
            this.Close();
        }
    }
}
