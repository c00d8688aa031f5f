/*
 * A draggable window that lists error messages as numbered TextBlocks in its grid and can export
 * them to an Excel workbook copied from a template, together with tables of error data. One
 * constructor takes a single DataTable, and the other takes a list of tables and an optional base
 * folder. The export button copies the template and merges a cell range for each message row. It
 * then writes a time stamp to A2 and the messages from row 5 down, writes each table below them
 * while advancing _RowsCount, and opens the saved file with the shell.
 */
using DALMELIO.Controls.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using System.Diagnostics;

namespace DALMELIO.Controls.MessageBox
{
    /// <summary>
    /// MessageShow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageShow : Window
    {
        /// <summary>
        /// Both InitGridData and the export read Count, so this list must not be null.
        /// </summary>
        List<string> _ListErroInfo;
        /// <summary>
        /// Read by the export only when _ListOfErrorDataTables is null.
        /// </summary>
        DataTable _DtOfNullOrEmptyData;

        List<DataTable> _ListOfErrorDataTables;
        /// <summary>
        /// The next worksheet row to write. The export resets it to 5 and moves it past each
        /// message and each table.
        /// </summary>
        int _RowsCount = 5;
        /// <summary>
        /// When empty, the export falls back to the program's base directory.
        /// </summary>
        string _BasePath = string.Empty;

        DataGrid _dgErroInfos;

        /// <summary>
        /// 兼容以前的代码调用
        /// </summary>
        /// <param name="listErroInfo"></param>
        /// <param name="dtOfNullOrEmptyData"></param>
        public MessageShow(List<string> listErroInfo, DataTable dtOfNullOrEmptyData)
        {
            _ListErroInfo = listErroInfo;
            _DtOfNullOrEmptyData = dtOfNullOrEmptyData;
            
            // InitializeComponent must run before InitGridData, because InitGridData adds children
            // to gridMain.
            InitializeComponent();

            InitGridData();
        }

        /// <summary>
        /// 导出Excel功能
        /// </summary>
        /// <param name="listErroInfo">信息内容</param>
        /// <param name="listOfErrorDataTables">表格数据</param>
        /// <param name="basePath">Excel模板路径，复制模板，打开新的excel</param>
        public MessageShow(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath = "")
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            _BasePath = basePath;
            InitializeComponent();         

            InitGridData();
        }        

        /// <summary>
        /// 将错误提示信息逐行添加到界面
        /// </summary>
        private void InitGridData()
        {
            int errorInfoRows = _ListErroInfo.Count; 
            if (errorInfoRows > 0)
            {
                //终结性错误提示信息栈
                for (int i = 0; i < _ListErroInfo.Count; i++)
                {
                    // One RowDefinition is appended per message, but each message is placed at row
                    // 3 + i. For example, with i = 0 the first message, labelled "1.  ", goes to
                    // row 3 and spans two columns from column 2.
                    gridMain.RowDefinitions.Add(new RowDefinition());
                    TextBlock textBlock = new TextBlock();
                    textBlock.FontSize = 13;
                    textBlock.Text = (i + 1) + ".  "  + _ListErroInfo[i];
                    gridMain.Children.Add(textBlock);
                    textBlock.SetValue(Grid.RowProperty, 3 + i);
                    textBlock.SetValue(Grid.ColumnProperty, 2);
                    textBlock.SetValue(Grid.ColumnSpanProperty, 2);
                }
            }
        }
        
        /// <summary>
        /// DragMove requires the left button to be down, so the drag starts only while it is
        /// pressed.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnDownLoadErrorInfo_Click(object sender, RoutedEventArgs e)
        {
            // Resetting here makes a second click write from row 5 again, instead of after the
            // previous export's last row.
            _RowsCount = 5;
            // Without a base path the template and the export are under the program folder.
            if (string.IsNullOrEmpty(_BasePath)) _BasePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');

            string srcPath = this._BasePath + @"\ExcelTemplate\ErrorInfoTemplate.xlsx"; 
            // A GUID file name keeps each export separate and leaves the template untouched.
            string desPath = this._BasePath + string.Format(@"\导出Excel\{0}.xlsx", Guid.NewGuid().ToString());
            // Creates the export folder if it is missing, and does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(desPath));

            try
            {
                // File.Copy without overwrite throws if the template is missing or the target
                // exists. That error is rethrown out of this handler, while errors in the next
                // block go to a message box.
                File.Copy(srcPath, desPath);
            }
            catch (Exception err)
            {
                throw new Exception("复制Excel文件出错" + err.Message);
            }

            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(desPath, true))
                {
                    // Merges A to G on rows 5 through Count + 4. With three messages, rows 5, 6
                    // and 7 are merged, which are the rows UpdateTitleText writes them to.
                    for (int i = 5; i < (_ListErroInfo.Count + 5); i++)
                    {
                        OpenXmlHelper.MergeTwoCells(document, "数据", "A" + i, "G" + i);
                    }

                    SheetData sheetData = OpenXmlHelper.GetFirstSheetData(document, null);
                    OpenXmlHelper.CellStyleIndex = 1;

                    // With no messages, UpdateTitleText is skipped, so the time stamp is not
                    // written either and the tables start at row 5.
                    if (this._ListErroInfo.Count > 0)
                    {
                        this.UpdateTitleText(sheetData, this._ListErroInfo);
                    }

                    // Uses the list of tables when present. Otherwise it uses the single table
                    // from the first constructor, and if that is also null, an empty list, which
                    // makes the loop do nothing.
                    foreach (DataTable item in this._ListOfErrorDataTables ?? (_DtOfNullOrEmptyData != null ? new List<DataTable> { _DtOfNullOrEmptyData } : new List<DataTable>()))
                    {
                        //先把错误数据的数据信息写入Excel
                        OpenXmlHelper.ExportDataTable2Excel(item, sheetData, _RowsCount);
                        // Advances by the table's row count plus 2. A 10-row table written at row
                        // 8 moves the next start to row 20.
                        _RowsCount = _RowsCount + item.Rows.Count + 2; 
                    }
                }
                // Runs after the using block has disposed the editable document, so the changes
                // are saved and the file is closed before its associated program opens it.
                Process.Start(desPath);
            }
            catch (Exception err)
            {
                // Errors while editing or opening the workbook are shown to the user rather than
                // thrown.
                global::System.Windows.MessageBox.Show("导出Excel出错" + err.Message);
            }
        }

        /// <summary>
        /// Writes the time stamp to A2, then each message, numbered from 1, into column A starting
        /// at _RowsCount, advancing _RowsCount so the tables follow. From the reset value 5, two
        /// messages fill rows 5 and 6, and the tables begin at row 7.
        /// </summary>
        private void UpdateTitleText(SheetData sheetData, List<string> listErrorInfos)
        {
            //写入制表时间
            OpenXmlHelper.UpdateCellText(sheetData, "A2", "制表时间：" + DateTime.Now.ToString("yyyy年MM月dd日HH时"));

            if (listErrorInfos.Count > 0)
            {
                //写入ErrorInfo的信息
                for (int i = 0; i < listErrorInfos.Count; i++)
                {
                    OpenXmlHelper.UpdateCellText(sheetData, "A" + _RowsCount, (i + 1) + "．\u3000  " + listErrorInfos[i]);
                    _RowsCount++;
                }
            }

        }
    }
}
