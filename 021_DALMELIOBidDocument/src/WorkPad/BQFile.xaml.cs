/*
 * Hosts the bill of quantities view. A private model, set as the DataContext, creates one
 * LookDocument on first read of BQView and hands that same instance back on every later read.
 */
namespace DALMELIO.BidDocument.WorkPad
{
    using System.CodeDom.Compiler;
    using System.Windows.Controls;

    using DALMELIO.Core;
    using DALMELIO.Core.ViewModels;

    /// <summary>
    /// BQFile.xaml 的交互逻辑
    /// </summary>
    public partial class BQFile : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BQFile"/> class.
        /// </summary>
        public BQFile()
        {
            InitializeComponent();

            Model model = new Model();

            this.DataContext = model;
        }

        private class Model : DataModel
        {
            private LookDocument bQView;
            #region LookDocument
            /// <summary>
            /// BQView
            /// </summary>
            public LookDocument BQView
            {
                get
                {

                    if (bQView == null)
                    {
                        //初始化工具栏
                        bQView = new LookDocument("浏览招标书/工程量清单");

                    }
                    return bQView;

                }

                set
                {
                    this.SetProperty(ref bQView, value, "BQView");
                }
            }
            #endregion

            public Model() : base(null) { }

        }

    }
}
