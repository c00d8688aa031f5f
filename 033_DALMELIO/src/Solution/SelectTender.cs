/*
 * Dialog window for picking one SelectionInfo from a list. The list becomes the DataContext of
 * Templates and its first entry is preselected. Each radio-button check replaces curSelectedInfo
 * with the list's SelectedValue. Confirming raises OnSaved so the caller can read curSelectedInfo,
 * then sets DialogResult true; the close button sets it false.
 */
using DALMELIO.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DALMELIO.Core;

namespace DALMELIO.Solution
{
    /// <summary>
    /// SelectTender.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTender
    {
        public event EventHandler OnSaved;
        public SelectionInfo curSelectedInfo = null;
        public SelectTender(List<SelectionInfo> list_Info)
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
                // An empty or null list throws here. The catch shows a message, curSelectedInfo
                // stays null, and confirming later only warns.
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
                    // Marking the routed event handled stops it going any further after the
                    // warning.
                    e.Handled = true;
                    return;
                }

                // With no OnSaved subscriber the window stays open, because DialogResult is set
                // only after the event is raised.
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
                // Holding the left button over the title bar drags the window.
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
            // If SelectedValue is not a SelectionInfo, the cast gives null and the next confirm
            // warns.
            curSelectedInfo = Templates.SelectedValue as SelectionInfo;
        }
    }
}
