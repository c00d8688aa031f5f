/*
 * Code-behind for a tab page that binds a TabControlModel to the XPath of the current navigation
 * entry at construction. Reading of the tab contents waits until the control's Loaded event.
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
    /// EvaluationLinks.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationLinks : UserControl
    {
        private TabControlModel model;

        public EvaluationLinks()
        {
            InitializeComponent();
            var currentNav = DALMELIO.Core.GEB7ServiceManager.WorkBenchService.CurrentNav;
            model = new TabControlModel(currentNav.XPath);
            this.DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The data is read here rather than in the constructor, after InitializeComponent has
            // set up the bound visuals.
            this.model.ReadLoadData(true);
        }
    }
}
