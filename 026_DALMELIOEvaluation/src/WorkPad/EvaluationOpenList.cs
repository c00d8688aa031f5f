/*
 * A WPF user control that, when constructed, builds a tab model from the current navigation node's
 * XPath and binds it as data context, then on load reads data and selects the first tab.
 */
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core;
using DALMELIO.Core.Controls;

namespace DALMELIO.Evaluation.WorkPad
{
    /// <summary>
    /// EvaluationOpenList.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationOpenList : UserControl
    {
        TabControlModel model = null;
        public EvaluationOpenList()
        {
            InitializeComponent();
            NavNode navNode = GEB7ServiceManager.WorkBenchService.CurrentNav;
            // The model is keyed by whichever node is current at construction.
            model = new TabControlModel(navNode.XPath);
            DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.model.ReadLoadData(true);
            // Selection is set only after the read, so index 0 refers to freshly loaded items.
            this.model.SelectedIndex = 0;
        }
    }
}
