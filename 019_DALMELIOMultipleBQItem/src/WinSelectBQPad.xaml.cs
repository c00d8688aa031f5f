/*
 * A pop-up panel where the user picks a PDF file and a second file whose extension the caller
 * gives. Full paths go into PDFPath and EXtPath, while the text boxes show the value from
 * FileNameHelper.GetSubStringFromPath. Picking a PDF enables Save, which raises OnSaved so a
 * subscriber can read the paths.
 */
using DALMELIO.Framework;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
namespace DALMELIO.MultipleBQItem
{
    public partial class WinSelectBQPad : UserControl
    {
        /// <summary>保存了附件和PDF,关闭界面</summary>
        public event EventHandler OnSaved;
        public string PDFPath { get; set; }
        public string EXtPath { get; set; }
        public string Ext { get; set; }
        public WinSelectBQPad(string sinName, string ext)
        {
            InitializeComponent();
            // Ext is used as the dialog's file pattern, so "*.dwg" gives the filter
            // "文件(*.dwg)|*.dwg".
            Ext = ext;
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Clears the popped-up pad only when the pad shown is a WinSelectBQPad, so closing
            // never dismisses another pad.
            if (ServiceManager.WorkBenchService.PoppedUpPad is WinSelectBQPad)
                ServiceManager.WorkBenchService.PoppedUpPad = null;
        }
        #region OnSaved
        private void BtnSelectPDF_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = string.Format("文件({0})|{0}", "*.pdf"),
            };
            // Cancelling leaves PDFPath, the text box and the Save button as they were.
            if (ofd.ShowDialog() != true) return;
            string sd = ofd.FileName;
            PDFPath = sd;
            tb_PDFPath.Text = FileNameHelper.GetSubStringFromPath(sd);
            btnSave.IsEnabled = true;
        }
        private void BtnSelectExt_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = string.Format("文件({0})|{0}", Ext),
            };
            if (ofd.ShowDialog() != true) return;
            string sd = ofd.FileName;
            EXtPath = sd;
            tb_EXTPath.Text = FileNameHelper.GetSubStringFromPath(sd);
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (OnSaved != null)
            {
                OnSaved(this, new EventArgs());
            }
        }
        #endregion
    }
}
