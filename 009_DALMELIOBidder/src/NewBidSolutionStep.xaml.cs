/*
 * Binds the same NewBidSolutionPageModel as the form control, passing OnlyNew through; the start
 * page's New command shows this control with OnlyNew false, so closing returns there.
 */
using DALMELIO.Framework;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Bidder
{
    /// <summary>
    /// NewBidSolutionStep.xaml 的交互逻辑
    /// </summary>
    public partial class NewBidSolutionStep : UserControl
    {
        public NewBidSolutionPageModel Model { get; set; }
        public NewBidSolutionStep(bool OnlyNew = false)
        {
            InitializeComponent();
            Model = new NewBidSolutionPageModel(OnlyNew: OnlyNew);
            DataContext = Model;
        }
    }
}
