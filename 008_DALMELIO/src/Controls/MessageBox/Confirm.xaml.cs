/*
 * Code-behind for a user control that loads its XAML in the constructor and holds no other logic.
 */
namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// Confirm.xaml 的交互逻辑
    /// </summary>
    public partial class Confirm : System.Windows.Controls.UserControl
    {

        public Confirm()
        {
            this.InitializeComponent();
        }

    }
}
