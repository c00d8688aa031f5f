using System.Windows.Controls;

namespace DALMELIO.WixBA.PageView
{
    /// <summary>
    /// Finish page: shown once the apply phase is done; closing it ends the run.
    /// </summary>
    public partial class FinishView : UserControl
    {
        public FinishView(RootViewModel root)
        {
            this.InitializeComponent();
            this.DataContext = root;
        }
    }
}
