using System.Windows.Controls;

namespace DALMELIO
{
    /// <summary>
    /// Start page shown before a project is open: new or open, through the workbench commands
    /// (its DataContext is the main window's workbench).
    /// </summary>
    public partial class StartUp : UserControl
    {
        public StartUp()
        {
            InitializeComponent();
        }
    }
}
