/*
 * Shows a list of numbered error messages in a draggable window and can export them, along with
 * one or more error data tables, to an Excel copy of a template. Either constructor stores the
 * messages and tables, then builds one text row per message. On download, the template is copied
 * to a new uniquely named file, and the messages and tables are written downward from row 5. The
 * shared _RowsCount cursor tracks the next free sheet row between UpdateTitleText and the table
 * loop, so those steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.IO;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Controls.Util;
using System.Windows.Controls;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

namespace DALMELIO.Core.Contorls
{
    /// <summary>
    /// MessageShow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageShow : Window
    {
        // 要显示的提示信息
        private List<string> _ListErroInfo;
        // 提示未录入的信息, 
        private DataTable _DtOfNullOrEmptyData;
        // 错误信息数据表
        private List<DataTable> _ListOfErrorDataTables;

        private DataGrid _dgErroInfos;

        // 导出Excel时的当前行号
        private int _RowsCount = 5;
        /// <summary>
        /// Used for a single table of missing input; _ListOfErrorDataTables stays null, which the
        /// export step relies on to fall back to this table.
        /// </summary>
        public MessageShow(List<string> listErroInfo, DataTable dtOfNullOrEmptyData)
        {
            _ListErroInfo = listErroInfo;
            _DtOfNullOrEmptyData = dtOfNullOrEmptyData;
            InitializeComponent();
            InitGridData();

        }

        public MessageShow(List<string> listErroInfo, List<DataTable> listOfErrorDataTables)
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            InitializeComponent();
            InitGridData();
        }

        /// <summary>
        /// 初始化列表数据
        /// </summary>
        private void InitGridData()
        {
            // Each message gets a new row definition but is placed at row i+3, so the first
            // message sits in row 3; rows 0 to 2 must come from the XAML layout.
            if (_ListErroInfo.Count > 0)
            {
                for (int i = 0; i < _ListErroInfo.Count; i++)
                {
                    gridMain.RowDefinitions.Add(new RowDefinition());
                    var textBlock = new TextBlock();
                    textBlock.FontSize = 13;
                    textBlock.Text = $"{i + 1}.  {_ListErroInfo[i]}";
                    gridMain.Children.Add(textBlock);
                    textBlock.SetValue(Grid.RowProperty, i + 3);
                    textBlock.SetValue(Grid.ColumnProperty, 2);
                    textBlock.SetValue(Grid.ColumnSpanProperty, 2);
                }
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnDownLoadErrorInfo_Click(object sender, RoutedEventArgs e)
        {
            // The cursor is advanced by every export, so it is reset here; otherwise a second
            // click would start writing below the previous export's last row.
            _RowsCount = 5;
            // 文件原路径
            var orignalFile = GetPath() + @"\ExcelTemplate\ErrorInfoTemplate.xlsx";
            //导出的文件路径
            var exportFolder = GetPath() + $@"\导出Excel\{Guid.NewGuid().ToString()}.xlsx";
            Directory.CreateDirectory(Path.GetDirectoryName(exportFolder));
            // 复制文件
            try
            {
                // A copy failure is rethrown with a prefixed message rather than shown, so it
                // leaves this handler unhandled; only failures after the copy reach the
                // dialog-and-log path below.
                File.Copy(orignalFile, exportFolder);
            }
            catch (Exception exc)
            {
                throw new Exception("复制Excel文件出错" + exc.Message);
            }
            
            try
            {
                using (var spreadsheet = SpreadsheetDocument.Open(exportFolder, true))
                {
                    // Merges columns A to G on one row per message, covering rows 5 to Count+4;
                    // for example, 3 messages merge rows 5, 6 and 7.
                    for (int i = 5; i < _ListErroInfo.Count + 5; i++)
                    {
                        OpenXmlHelper.MergeTwoCells(spreadsheet, "数据", "A" + i, "G" + i);
                    }
                    var sheetData = OpenXmlHelper.GetFirstSheetData(spreadsheet);


                    OpenXmlHelper.CellStyleIndex = 1;
                    // With no messages, the timestamp in A2 is not written either, and tables
                    // start at row 5.
                    if (_ListErroInfo.Count > 0)
                    {
                        UpdateTitleText(sheetData, _ListErroInfo);
                    }
                    // The list of tables wins; otherwise the single table is wrapped in a list; if
                    // both are null, nothing is exported beyond the messages.
                    var dataTables = _ListOfErrorDataTables
                        ?? (_DtOfNullOrEmptyData != null ? new List<DataTable> { _DtOfNullOrEmptyData } : new List<DataTable>());
                    foreach (var dataTable in dataTables)
                    {
                        OpenXmlHelper.ExportDataTable2Excel(dataTable, sheetData,_RowsCount);
                        // Each table occupies its row count, and the 2 extra rows leave room
                        // before the next one. For example, after 3 messages the cursor is 8; a
                        // 10-row table written there moves it to 20.
                        _RowsCount += dataTable.Rows.Count + 2;
                    }
                }
                // Opens the finished file with the shell's default handler, only after the using
                // block has saved and closed the document.
                System.Diagnostics.Process.Start(exportFolder);
            }
            catch (Exception exc)
            {
                 MessageInfo.ShowFailInfo("数据导出失败：" + exc.Message);
                 GEB7Logger.Error("数据导出失败：" + exc.Message);
            }
        }

        /// <summary>
        /// 获取路径
        /// </summary>
        /// <returns></returns>
        private static string GetPath()
        {
            return Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单");
        }

        private void UpdateTitleText(SheetData sheetData,List<string> listErrorInfos)
        {
            // The timestamp is written to A2; message lines then go into column A from the current
            // cursor, and each line moves the cursor one row down.
            OpenXmlHelper.UpdateCellText(sheetData, "A2", $"制表时间：{DateTime.Now.ToString("yyyy年MM月dd日HH时")}");
            if (listErrorInfos.Count > 0)
            {
                for (int i = 0; i < listErrorInfos.Count; i++)
                {
                    OpenXmlHelper.UpdateCellText(sheetData, $"A{_RowsCount}", $"{i + 1}．　  {listErrorInfos[i]}");
                    _RowsCount++;
                }
            }
        }
    }
}
