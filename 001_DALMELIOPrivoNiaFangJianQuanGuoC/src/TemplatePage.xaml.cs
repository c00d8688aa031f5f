using System.Windows;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 商务文件/技术文件编制页（TemplatePageModel的视图）
    /// </summary>
    public partial class TemplatePage : DALMELIO.Framework.Page
    {
        public TemplatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TreeView.SelectedItem cannot be bound two-way, so the selection is pushed into the model
        /// here. A null or non-TemplateNode value leaves SelectedNode unchanged.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var model = DataContext as TemplatePageModel;
            var item = e.NewValue as TemplateNode;
            if (model != null && item != null) model.SelectedNode = item;
        }
    }
}
