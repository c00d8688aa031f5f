/*
 * A WPF user control that sets a private model as its data context, and the model builds the table
 * control shown through its Viewer property.
 */
using System.Windows.Controls;

namespace DALMELIO.BidOpeningList.WorkPad
{
    /// <summary>
    /// BidOpeningListPad.xaml 的交互逻辑
    /// </summary>
    public partial class BidOpeningListPad : UserControl
    {
        public BidOpeningListPad()
        {
            InitializeComponent();
            var model = new Model();
            // XAML bindings resolve against this model.
            DataContext = model;
        }

        /// <summary>
        /// 各控件绑定用数据模型
        /// </summary>
        class Model : Core.ViewModels.DataModel
        {
            UserControl _viewer;
            /// <summary>
            /// 开标一览表控件
            /// </summary>
            public UserControl Viewer
            {
                get
                {
                    // The table control is created on the first read, and later reads return that
                    // same instance until the setter replaces it.
                    if (_viewer == null) _viewer = new Core.Controls.TableControl("设置开标一览表/开标一览表", null);
                    return _viewer;
                }
                set { SetProperty(ref _viewer, value); }
            }
        }
    }
}
