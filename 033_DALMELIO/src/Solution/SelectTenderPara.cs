/*
 * Dialog window for picking one SelectionInfo entry. The list is bound to Templates with its first
 * entry preselected, and each radio-button check refreshes curSelectedInfo from SelectedValue.
 * Confirming raises OnSaved for the caller to read curSelectedInfo and then returns DialogResult
 * true; closing returns false.
 */
using DALMELIO.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DALMELIO.Core;

namespace DALMELIO.Solution
{
    /// <summary>
    /// SelectTenderPara.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTenderPara
    {
        public event EventHandler OnSaved;
        public SelectionInfo curSelectedInfo = null;
        public SelectTenderPara(List<SelectionInfo> list_Info)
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
                // A null or empty list throws here. The catch reports it, curSelectedInfo stays
                // null, and confirming afterwards only warns.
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
                    Core.Controls.MessageBox.MessageInfo.ShowWarningInfo("请选择标段！");
                    // The event is marked handled so the click goes no further once the warning is
                    // shown.
                    e.Handled = true;
                    return;
                }

                // The window closes only when OnSaved has a subscriber, because DialogResult is
                // assigned after raising it.
                if (OnSaved != null)
                {
                    OnSaved(this, new EventArgs());
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Save errors here are shown through the application's warning box, not the system
                // message box.
                Core.Controls.MessageBox.MessageInfo.ShowWarningInfo("保存失败！原因：" + ex.Message);
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove drags the window while the left button stays pressed on the title bar.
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
            // The as-cast yields null for a SelectedValue of any other type, and confirming then
            // warns.
            curSelectedInfo = Templates.SelectedValue as SelectionInfo;
        }
    }
}
