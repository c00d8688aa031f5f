/*
 * Shows a BQViewer2 for the navigation node that is current when this view is constructed. The
 * node's XPath is captured at that moment, and the viewer is built lazily on the first read of
 * BQView.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BQItem.WorkPad
{
    public partial class TenderView : UserControl
    {
        Model mdoel;
        public TenderView()
        {
            InitializeComponent();
            NavNode nav = GEB7ServiceManager.WorkBenchService.CurrentNav;
            mdoel = new Model(nav.XPath);
            this.DataContext = mdoel;
        }
        class Model : DataModel
        {
            private string xpath;
            private UserControl bQView;
            public Model(string xpath) :base(null)
            {
                this.xpath = xpath;
            }

            public UserControl BQView
            {
                get {
                    // If a viewer was assigned through the setter before the first read, that
                    // viewer is returned and the default one is never created.
                    if (bQView == null)
                    {
                        bQView = new BQViewer2(xpath);
                    }
                    return bQView;
                 }
                set
                {
                    SetProperty(ref bQView, value, () => BQView);
                }
            }
        }
    }
}
