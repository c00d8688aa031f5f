/*
 * Test page that binds a TableControlModel to the fixed path 评标办法/详细评审/技术标评分标准 instead of to the
 * current navigation entry.
 */
using DALMELIO.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Evaluation.WorkPad
{
    /// <summary>
    /// ListContorlTest.xaml 的交互逻辑
    /// </summary>
    public partial class ListContorlTest : UserControl
    {
        private TableControlModel model;
        public ListContorlTest()
        {
            InitializeComponent();
            model = new TableControlModel(@"评标办法/详细评审/技术标评分标准");
            this.DataContext = model;
        }
    }
}
