using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALMELIO.Framework
{

    /// <summary>
    /// AnswerListPage.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerListPage : UserControl
    {
        public AnswerListPage()
        {
            InitializeComponent();
        }

        #region Page Controls Event Handler
        /// <summary>
        /// 当树选择变更后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Marks the routed event handled so parent elements do not react to the same
                // selection change.
                e.Handled = true;
                AnswerListPageModel model = this.DataContext as AnswerListPageModel;
                AnswerPageModel item = (sender as TreeView).SelectedItem as AnswerPageModel;

                if (item != null && model != null)
                {
                    // A new AnswerPage is built on every selection, so no view state carries over
                    // between answers. The old page lets go of its model first, so the tab views the
                    // models hold can be shown again in the new page.
                    if (model.SelectedPage != null) model.SelectedPage.DataContext = null;
                    model.SelectedPage = new AnswerPage() { DataContext = item };
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }

        }

        /// <summary>
        /// Delete mark inside each tree item template; the model receives that TextBlock as sender,
        /// not the tree item.
        /// </summary>
        private void btn_Del_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Handled first so the press does not bubble up to the tree item as a selection
                // click.
                e.Handled = true;

                AnswerListPageModel model = this.DataContext as AnswerListPageModel;

                if (model != null)
                {
                    model.DeleteHandler(sender);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }

        }
        #endregion
    }
}
