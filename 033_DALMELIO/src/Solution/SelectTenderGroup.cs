/*
 * Dialog window for picking one bid section group from a list of SelectionInfo. The list is bound
 * to Templates and its first entry is preselected. Each radio-button check updates curSelectedInfo
 * from the list's SelectedValue. Confirming raises OnSaved so the caller can read curSelectedInfo,
 * then closes with DialogResult true; the close button sets it false.
 */
using DALMELIO.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DALMELIO.Core;

namespace DALMELIO.Solution
{
    /// <summary>
    /// SelectTenderGroup.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTenderGroup
    {
        public event EventHandler OnSaved;
        public SelectionInfo curSelectedInfo = null;
        public SelectTenderGroup(List<SelectionInfo> list_Info)
        {
            InitializeComponent();
            InitTemplat(list_Info);
        }

        /// <summary>
        /// 初始化标段模板
        /// </summary>
        private void InitTemplat(List<SelectionInfo> list_Info)
        {
            try
            {
                Templates.DataContext = list_Info;
                // An empty or null list throws here. The message box reports it, curSelectedInfo
                // remains null, and a later confirm only warns.
                curSelectedInfo = list_Info[0];
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("模板初始化失败！原因：" + ex.Message);
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (null == curSelectedInfo)
                {
                    Core.Controls.MessageBox.MessageInfo.ShowWarningInfo("请选择标段组别！");
                    // The routed event is marked handled after the warning so it is not processed
                    // further.
                    e.Handled = true;
                    return;
                }

                // DialogResult is set only after OnSaved runs, so with no subscriber the window
                // does not close.
                if (OnSaved != null)
                {
                    OnSaved(this, new EventArgs());
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("保存失败！原因：" + ex.Message);
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove moves the window while the left button is held over the title bar.
                DragMove();
            }
        }

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void RadioButtonchecked_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // A SelectedValue that is not a SelectionInfo becomes null here, which makes the next
            // confirm show the warning.
            curSelectedInfo = Templates.SelectedValue as SelectionInfo;
        }
    }
}
