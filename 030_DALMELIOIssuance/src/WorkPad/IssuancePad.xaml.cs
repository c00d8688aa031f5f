/*
 * A save dialog for a bid project. The user edits a project name and a target path ending in the
 * extension passed in. Pressing save checks both fields, asks before overwriting an existing file,
 * then raises OnSaved so the owner performs the actual save. Closing removes the pad from the
 * workbench.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;


namespace DALMELIO.Issuance.WorkPad
{
    /// <summary>
    /// IssuancePad.xaml 的交互逻辑
    /// </summary>
    public partial class IssuancePad : UserControl
    {

        public event EventHandler OnSaved;

        private string Bid_Ext = "";
        public IssuancePad(string sinName, string ext)
        {
            InitializeComponent();

            // Setting the name fires ProjectName_TextChanged and rebuilds the path. The next line
            // then replaces that path with one in the current solution's folder, for example a.sln
            // in C:\work with name p and extension .x gives C:\work\p.x.
            this.ProjectName.Text = sinName;
            Bid_Ext = ext;
            this.path.Text = System.IO.Path.GetDirectoryName(GEB7ServiceManager.SlnService.CurrentSln.FullName) + "\\" + sinName + Bid_Ext;
      
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {

            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is IssuancePad)
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ProjectName.Text))
            {
                MessageInfo.ShowWarningInfo("工程名不可为空！");
                return;
            }
            if (string.IsNullOrEmpty(path.Text))
            {
                MessageInfo.ShowWarningInfo("保存路径不可为空！");
                return;
            }
            if (File.Exists(path.Text))
            {
                // The callback raises OnSaved only after the user confirms, and the return below
                // stops the event from also firing unconfirmed.
                MessageInfo.Question("该路径有相同名称同类型的文件,确定覆盖吗？", () => {
                    if (OnSaved != null)
                    {
                        OnSaved(this, new EventArgs());
                    }
                });               
                return;
            }
            if (OnSaved != null)
            {
                OnSaved(this, new EventArgs());
            }
        }

        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            dialog.Filter = "标书文件(*" + Bid_Ext + ")|*" + Bid_Ext;

            dialog.FileName = ProjectName.Text + Bid_Ext;
            if (dialog.ShowDialog().GetValueOrDefault() ==true )
            {
                path.Text = dialog.FileName;
                // Setting the name triggers ProjectName_TextChanged, which rebuilds the path from
                // the chosen folder, the name and Bid_Ext, so a file name picked with another
                // extension ends up with Bid_Ext.
                ProjectName.Text = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);
            }
        }

        private void ProjectName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against the path box not being assigned yet when this handler runs.
            if (path != null)
            {
                var temppath = path.Text;
                var index = string.IsNullOrEmpty(temppath) ? -1 : temppath.LastIndexOf("\\");
                // Only the folder part of the current path is kept: "D:\bids\old.x" with name new
                // and extension .x becomes "D:\bids\new.x". A path without a backslash falls back
                // to the desktop folder.
                if (index >= 0)
                {
                    path.Text = temppath.Substring(0,index) + "\\" + ProjectName.Text + Bid_Ext;
                }
                else
                {
                    path.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + ProjectName.Text + Bid_Ext;
                    ;
                }
            }

        }

      
    }
}
