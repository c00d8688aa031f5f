/*
 * Code-behind for a tab page that binds a TabControlModel to the current navigation entry's XPath.
 * On load it reads the model's data and then selects the first tab.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Util;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Commanding;
using Microsoft.Win32;

namespace DALMELIO.Evaluation.WorkPad
{
    /// <summary>
    /// EvaluationPreliminary.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationPreliminary : UserControl
    {
        private TabControlModel model;

        public EvaluationPreliminary()
        {
            InitializeComponent();
            var currentNav = DALMELIO.Core.GEB7ServiceManager.WorkBenchService.CurrentNav;
            model = new TabControlModel(currentNav.XPath);
            this.DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.model.ReadLoadData(true);
            // The index is set only after ReadLoadData, so the selection lands on the first tab of
            // the data just read.
            this.model.SelectedIndex = 0;
        }
    }
}
