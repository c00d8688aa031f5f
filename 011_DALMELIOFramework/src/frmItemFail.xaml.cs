/*
 * Dialog that lists numbered error messages and exports them, with their data tables, into an
 * Excel copy of a template. The messages fill grid rows when the dialog is built. The download
 * button copies the template to a file with a GUID name under the application directory, fills it
 * in the old or the new layout chosen by the constructor flag, and then opens it. _RowsCount
 * carries the next free sheet row across the helper calls of one export and is reset to 5 when
 * each export starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    /// <summary>
    /// frmItemFail.xaml 的交互逻辑
    /// </summary>
    public partial class frmItemFail : Window
    {
        private List<string> _ListErroInfo = null;
        private DataTable _DtOfNullOrEmptyData = null;
        private List<DataTable> _ListOfErrorDataTables = null;
        private int _RowsCount = 5;
        private string _BasePath = string.Empty;
        private bool _IsNew = false;
        public frmItemFail(List<string> listErroInfo, DataTable dtOfNullOrEmptyData)
        {
            _ListErroInfo = listErroInfo;
            _DtOfNullOrEmptyData = dtOfNullOrEmptyData;
            // The single-table form wraps its table in a list, and a null table gives an empty
            // list. Both export paths therefore loop over one list.
            _ListOfErrorDataTables = dtOfNullOrEmptyData != null ? new List<DataTable> { dtOfNullOrEmptyData } : new List<DataTable>();
            InitializeComponent();
            InitGridData();
        }

        public frmItemFail(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath = "")
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            _BasePath = basePath;
            InitializeComponent();
            InitGridData();
        }
        public frmItemFail(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath = "",bool IsNew = false)
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            _IsNew = IsNew;
            _BasePath = basePath;
            InitializeComponent();
            InitGridData();
        }

        /// <summary>
        /// Requires a non-null message list. Each message adds a grid row and a TextBlock at row 3
        /// + i, spanning columns 2 and 3, numbered from 1. Where a child sits in Children only sets
        /// drawing order; its cell comes from the properties set after insertion.
        /// </summary>
        private void InitGridData()
        {
            if (_ListErroInfo.Count > 0)
            {

                for (int i = 0; i < _ListErroInfo.Count; i++)
                {
                    gridMain.RowDefinitions.Add(new RowDefinition());
                    TextBlock block = new TextBlock();
                    block.FontSize = 13;
                    block.Text = string.Format("{0}.  {1}", i + 1, _ListErroInfo[i]);
                    gridMain.Children.Insert(gridMain.RowDefinitions.Count - 2, block);
                    block.SetValue(Grid.RowProperty, 3 + i);
                    block.SetValue(Grid.ColumnProperty, 2);
                    block.SetValue(Grid.ColumnSpanProperty, 2);
                }
            }
        }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Old layout: for n messages, cells A to G are merged on rows 5 to 4 + n, the messages are
        /// written there, and the tables follow in turn. For example, with 3 messages the text
        /// fills rows 5 to 7, the first table starts at row 8, and if it has 10 rows the next table
        /// starts at 8 + 10 + 2 = 20. With no messages the A2 timestamp is not written, because
        /// UpdateTitleText sets it.
        /// </summary>
        public void ExportExcelFile(string filepath)
        {
            using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument xlDoc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(filepath, true))
            {
                _RowsCount = 5;//excel文档的第五行开始
                for (int i = 5; i < _ListErroInfo.Count + 5; i++)
                {
                    Controls.Util.OpenXmlHelper.MergeTwoCells(xlDoc, "数据", "A" + i, "G" + i);
                }
                DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData = Controls.Util.OpenXmlHelper.GetFirstSheetData(xlDoc);
                Controls.Util.OpenXmlHelper.CellStyleIndex = 1;
                if (_ListErroInfo.Count > 0)
                {
                    UpdateTitleText(sheetData, _ListErroInfo);
                }

                foreach (var dt in _ListOfErrorDataTables)
                {
                    Controls.Util.OpenXmlHelper.ExportDataTable2Excel(dt, sheetData, _RowsCount);
                    _RowsCount += dt.Rows.Count + 2;
                }
            }
        }

        /// <summary>
        /// New layout: needs exactly one message per table, and any other count falls back to the
        /// old layout. Each non-null table is preceded by its own merged, numbered message row. A
        /// null table skips its message too, but numbering follows the index, so numbers can jump.
        /// Example: tables of 4 and 1 rows give message 1 at row 5, the first table at row 6,
        /// message 2 at 6 + 4 + 2 = 12, and the second table at row 13.
        /// </summary>
        public void ExportNewExcelFile(string filepath)
        {
            if (_ListErroInfo.Count != _ListOfErrorDataTables.Count)
            {
                ExportExcelFile(filepath);
                return;
            }
            using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument xlDoc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(filepath, true))
            {
                _RowsCount = 5;//excel文档的第五行开始
                DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData = Controls.Util.OpenXmlHelper.GetFirstSheetData(xlDoc);
                Controls.Util.OpenXmlHelper.CellStyleIndex = 1;
                Controls.Util.OpenXmlHelper.UpdateCellText(sheetData, "A2", "制表时间：" + DateTime.Now.ToString("yyyy年MM月dd日HH时"));

                for (int i = 0; i < _ListOfErrorDataTables.Count; i++)
                {
                    var dt = _ListOfErrorDataTables[i];
                    if (dt != null)
                    {
                        Controls.Util.OpenXmlHelper.MergeTwoCells(xlDoc, "数据", "A" + _RowsCount, "G" + _RowsCount);
                        Controls.Util.OpenXmlHelper.UpdateCellText(sheetData, "A" + _RowsCount, (i + 1) + "．　  " + _ListErroInfo[i]);
                        _RowsCount++;
                      
                        Controls.Util.OpenXmlHelper.ExportDataTable2Excel(dt, sheetData, _RowsCount);
                        _RowsCount += dt.Rows.Count + 2;
                    }
                }
            }
        }

        private void btnDownLoadErrorInfo_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled for the whole export so it cannot start twice. It is
            // re-enabled in finally, which also runs on the early return.
            btnDownLoadErrorInfo.IsEnabled = false;
            try
            {
                // The template comes from _BasePath, or from the application directory when
                // _BasePath is empty. The export gets a new GUID name, so File.Copy never meets an
                // existing target.
                var dirPath = (string.IsNullOrEmpty(_BasePath) ? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') : _BasePath) + "\\" + @"ExcelTemplate\" + "ErrorInfoTemplate.xlsx";//模板路径
                var billeExportPath = AppDomain.CurrentDomain.BaseDirectory + string.Format(@"清单错误导出\{0}.xlsx", Guid.NewGuid().ToString());
                if (!Directory.Exists(Path.GetDirectoryName(billeExportPath))) Directory.CreateDirectory(Path.GetDirectoryName(billeExportPath));
                try
                {
                    File.Copy(dirPath, billeExportPath);//将模板文件复制为导出文件
                }
                catch (Exception ex)
                {
                    // A copy failure is logged and shown, then the handler returns and the finally
                    // re-enables the button. Errors while filling or opening the file are logged
                    // and shown as well.
                    ServiceManager.LogAndShow(new Exception("复制Excel文件出错" + ex.Message, ex));
                    return;
                }
                try
                {
                    if (!_IsNew)
                    {
                        ExportExcelFile(billeExportPath);
                    }
                    else
                    {
                        ExportNewExcelFile(billeExportPath);
                    }
                    // Process.Start on the .xlsx path opens the file with the program that Windows
                    // associates with that file type.
                    Process.Start(billeExportPath);//打开文件
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }
            finally
            {
                btnDownLoadErrorInfo.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes the timestamp to A2, then writes the numbered messages from _RowsCount down,
        /// advancing _RowsCount past them so the tables start below.
        /// </summary>
        private void UpdateTitleText(DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData, List<string> listErrorInfos)
        {
            Controls.Util.OpenXmlHelper.UpdateCellText(sheetData, "A2", "制表时间：" + DateTime.Now.ToString("yyyy年MM月dd日HH时"));
            if (listErrorInfos.Count > 0)
            {
                for (int j = 0; j < listErrorInfos.Count; j++)
                {
                    Controls.Util.OpenXmlHelper.UpdateCellText(sheetData, "A" + _RowsCount, (j + 1) + "．　  " + listErrorInfos[j]);
                    _RowsCount++;
                }
            }
        }

    }
}
