/*
 * Hosts a BQViewer2 fixed to the 清单/控制价 node. The view model creates it on the first read of
 * BQView and caches it afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using DALMELIO.BQItem2.Generate;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls;
using static DALMELIO.Core.GEB7ServiceManager;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.BQItem2.WorkPad
{
    /// <summary>
    /// PriceViewer.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPriceView : UserControl
    {
        private Model mdoel;
        public ControlPriceView()
        {
            InitializeComponent();
            mdoel = new Model();
            this.DataContext = mdoel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces a synchronous layout pass once the control has loaded.
            this.UpdateLayout();
        }

        private class Model : DataModel
        {
            private UserControl bQView;
            /// <summary>
            /// Passes null to DataModel because this model reads no node values and only supplies
            /// the viewer.
            /// </summary>
            public Model():base(null)
            {
                
            }

            public UserControl BQView
            {
                get
                {
                    if (bQView == null)
                    {
                        bQView = new BQViewer2($"清单/控制价");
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
