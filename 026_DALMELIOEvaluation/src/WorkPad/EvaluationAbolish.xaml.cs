using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Commanding;
using Microsoft.Win32;
using DALMELIO.Core;

namespace DALMELIO.Evaluation.WorkPad
{
    /// <summary>
    /// EvaluationAbolish.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationAbolish : UserControl
    {
        private TabControlModel model;

        public EvaluationAbolish()
        {
            InitializeComponent();
            // The tab model is bound to whichever navigation node is current when the control is
            // built. If the user navigates afterwards, the bound path does not change.
            var currentNav = DALMELIO.Core.GEB7ServiceManager.WorkBenchService.CurrentNav;
            model = new TabControlModel(currentNav.XPath);
            this.DataContext = model;
        }

        /// <summary>
        /// The tab contents are read once the control has loaded, as on the other evaluation pages.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.model.ReadLoadData(true);
        }
    }
}
