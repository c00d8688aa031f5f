/*
 * A tab model is created from the XPath of the workbench's current navigation node and bound as
 * DataContext; on load it reads its data and then selects the first tab.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BidOpeningList.WorkPad
{
    public partial class EvaluationOpenList : UserControl
    {
        private TabControlModel model;

        public EvaluationOpenList()
        {
            InitializeComponent();

            NavNode nav = GEB7ServiceManager.WorkBenchService.CurrentNav;

            model = new TabControlModel(nav.XPath);
            DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            model.ReadLoadData(true);
            // Set after the read so the first tab is selected once the data is loaded.
            model.SelectedIndex = 0;
        }
    }
}
