/*
 * Code-behind for a user control whose constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace DALMELIO.Controls.GridExtra
{
    public partial class AutoGridExample : UserControl
    {
        public AutoGridExample()
        {
            InitializeComponent();
        }
    }
}
