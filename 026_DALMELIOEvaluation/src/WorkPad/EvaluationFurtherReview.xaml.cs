/*
 * Code-behind for a tab page. The constructor binds a TabControlModel built from the XPath of the
 * workbench's current navigation entry, and the Loaded handler makes that model read its data once
 * the control has loaded.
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
    /// EvaluationFurtherReview.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationFurtherReview : UserControl
    {
        private TabControlModel model;
   
        public EvaluationFurtherReview()
        {
            InitializeComponent();
            // CurrentNav is read during construction, so the page stays bound to whichever entry
            // was current when it was created.
            var currentNav = DALMELIO.Core.GEB7ServiceManager.WorkBenchService.CurrentNav;
            model = new TabControlModel(currentNav.XPath);
            this.DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.model.ReadLoadData(true);
        }
    }
}
