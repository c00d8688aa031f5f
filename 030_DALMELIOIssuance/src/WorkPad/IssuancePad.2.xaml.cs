/*
 * Lets the user set a project name and output path for a bid file, then raises OnSaved so the
 * subscriber can generate it. The path starts as the desktop plus the name and Bid_Ext. The save
 * dialog can replace it, and a name change keeps its folder. The close button clears the workbench
 * pad when that pad is an IssuancePad.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;
using DALMELIO.Issuance;
using Microsoft.Win32;

namespace DALMELIO.Issuance.WorkPad
{
    public partial class IssuancePad : UserControl
    {
        /// <summary>
        /// Suffix appended to built paths and used in the dialog filter; it is .* when the caller
        /// gives no Ext.
        /// </summary>
        private string Bid_Ext = "";
        public event EventHandler OnSaved;

        public IssuancePad(string sinName, string ext)
        {
            InitializeComponent();
            ProjectName.Text = sinName;
            Bid_Ext =ext;
            // Example: name A and extension .xyz give Desktop\A.xyz.
            path.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + sinName + Bid_Ext;

        }


        #region 标题栏功能实现


        /// <summary>
        /// 标题栏鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is IssuancePad)
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
            }
        }

        #endregion

        /// <summary>
        /// 输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty project name blocks output. Otherwise the pad passes itself as sender,
            // which CreateBidFile casts back to read path.Text; with no subscriber nothing
            // happens.
            if (string.IsNullOrEmpty(ProjectName.Text))
            {
                MessageInfo.ShowWarningInfo("工程名不可为空！");
                return;
            }
            if (OnSaved != null)
            {
                OnSaved(this, new EventArgs());
            }
        }
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            //设置文件类型
            dialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            dialog.Filter = "标书文件(*" + Bid_Ext + ")|*" + Bid_Ext;
            dialog.FileName = ProjectName.Text + Bid_Ext;
            //重新设置文件名
            if (dialog.ShowDialog() == true)
            {
                path.Text = dialog.FileName;
            }
            else
            {
                // Cancelling the dialog does not keep the previous path; it resets to the desktop
                // default for the current name.
                path.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + ProjectName.Text + Bid_Ext;
            }
        }

        private void ProjectName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // path can still be null if this event fires while InitializeComponent is creating the
            // named elements.
            if (path != null)
            {
                string pathText = path.Text;
                // Example: path C:\bids\Old.xyz and name New give C:\bids\New.xyz; a path with no
                // backslash falls back to the desktop.
                int index = string.IsNullOrEmpty(pathText) ? -1 : pathText.LastIndexOf("\\");
                if (!string.IsNullOrEmpty(pathText) && index >= 0)
                {
                    //获取路径
                    path.Text = pathText.Substring(0, index) + "\\" + ProjectName.Text + Bid_Ext;
                }
                else
                {
                    path.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + ProjectName.Text + Bid_Ext;
                }
            }
        }
    }
}
