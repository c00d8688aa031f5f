/*
 * Wraps a BQViewer2 for the 清单/控制价 node behind a bindable BQView property. The viewer is created
 * on the first read of BQView and then reused. The wrapper model is built with base(null), so it
 * serves as a DataContext without a node of its own.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BQItem.WorkPad
{
    public partial class ControlPriceView : UserControl
    {
        Model mdoel;
        public ControlPriceView()
        {
            InitializeComponent();
            mdoel = new Model();
            this.DataContext = mdoel;
        }
        class Model : DataModel
        {
            private UserControl bQView;

            public Model()
                : base(null)
            {
            }

            public UserControl BQView
            {
                get
                {
                    if (bQView == null)
                    {
                        bQView = new BQViewer2("清单/控制价");
                    }
                    return bQView;
                }
                set
                {
                    SetProperty(ref bQView, value, () => BQView);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A layout pass is forced once the control has loaded.
            this.UpdateLayout();
        }
    }
}
