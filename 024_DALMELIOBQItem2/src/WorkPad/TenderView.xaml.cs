/*
 * Hosts a BQViewer2 for the workbench's current navigation node. The constructor captures that
 * node's XPath in a private model set as DataContext, and the model builds the viewer from it on
 * demand.
 */
using System;
using DALMELIO.Core;
using static DALMELIO.Core.Util.Extensions;
using DALMELIO.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// Interaction logic for TenderView.xaml
    /// </summary>
    public partial class TenderView : UserControl
    {
        Model mdoel;

        public TenderView()
        {
            InitializeComponent();
            var nav = GEB7ServiceManager.WorkBenchService.CurrentNav;
            mdoel = new Model(nav.XPath);
            this.DataContext = mdoel;
        }



        class Model : DataModel
        {
            string xpath;
            public Model(string xpath):base(null)
            {
                this.xpath = xpath;
            }
            UserControl bQView;
            public UserControl BQView {
                get
                {
                    // Built on the first read and reused after that. A value set through the
                    // setter replaces it and raises change notification.
                    if(bQView==null)
                    {
                        var slntype = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
                        bQView = new BQViewer2(xpath);
                    }
                    return bQView;
                }
                set
                {
                    SetProperty(ref bQView, value, nameof(BQView));
                }
            }
        }
    }
}
