/*
 * Hosts the bill viewer for the navigation node that is current when the view is created. It does
 * this through a model whose BQView property builds a BQViewer2 for that node's XPath.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using DALMELIO.Core.Controls;
using DALMELIO.Core.ViewModels;
using static DALMELIO.Core.GEB7ServiceManager;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// BidderView.xaml 的交互逻辑
    /// </summary>
    public partial class BidderView : UserControl
    {
        private Model mdoel;
        public BidderView()
        {
            InitializeComponent();
            var navNode = WorkBenchService.CurrentNav;
            // The XPath is captured once as a string, so later navigation changes do not affect
            // this view.
            mdoel = new Model(navNode.XPath);
            this.DataContext = mdoel;
        }

        private class Model : DataModel
        {
            private string xpath;
            private UserControl bQView;
            public Model(string xpath) : base(null)
            {
                this.xpath = xpath;
            }
            
            public UserControl BQView
            {
                get
                {
                    // The viewer is created on the first read and reused afterwards; assigning
                    // BQView replaces it through SetProperty.
                    if (bQView == null)
                    {                        
                        String sExt = SlnService.SlnType.ToSafeString();


                        bQView = new BQViewer2(xpath);
                    }
                    return bQView;
                }
                set
                {
                    SetProperty<UserControl>(ref bQView, value);
                }
            }
        }
    }
}
