/*
 * Shows an import-error notice and, on OK, exports the error messages and error tables to Excel.
 * It copies a template workbook to a path the user picks, fills it through OpenXmlHelper, opens
 * the result and closes. The default layout writes all messages as a block from row 5, then the
 * tables one after another. The new layout, used when IsNew is set and the counts match, puts each
 * message directly above its own table. _RowsCount is the write cursor shared by UpdateTitleText
 * and both export methods.
 */
namespace DALMELIO.Framework
{
    using DALMELIO.Controls.Util;
    using Microsoft.Win32;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class frmBQItemFail : Window
    {
        private List<string> _ListErroInfo = null;
        private List<DataTable> _ListOfErrorDataTables = null;

        /// <summary>
        /// Next sheet row to write; both exports reset it to 5, below the template's header rows.
        /// </summary>
        private int _RowsCount = 5;
        private string _BasePath = string.Empty;

        private bool _IsNew = false;

        // 文件输出锁
        private bool isOutput = false;

        /// <summary>
        /// Leaves _IsNew false, so OK uses the default layout.
        /// </summary>
        public frmBQItemFail(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath = "")
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            _BasePath = basePath;
            InitializeComponent();
            txt_Msg.Text = "检测到错误清单项，请按修正后再导入";
        }

        /// <summary>
        /// IsNew selects the layout that places each message above its own table.
        /// </summary>
        public frmBQItemFail(List<string> listErroInfo, List<DataTable> listOfErrorDataTables, string basePath = "", bool IsNew = false)
        {
            _ListErroInfo = listErroInfo;
            _ListOfErrorDataTables = listOfErrorDataTables;
            _IsNew = IsNew;
            _BasePath = basePath;
            InitializeComponent();
            txt_Msg.Text = "检测到错误清单项，请按修正后再导入";
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops a second export while one is running; the finally block clears the flag,
                // also when the save dialog is cancelled.
                if (isOutput) return;
                isOutput = true;
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                sfd.Filter = "清单错误项(*xlsx)|*xlsx";
                // A time stamp gives each export its own default name, e.g. 153045123 for
                // 15:30:45.123.
                sfd.FileName = string.Format("清单错误项列表_{0}.xlsx", DateTime.Now.ToString("HHmmssfff"));
                if (!sfd.ShowDialog().GetValueOrDefault()) return;
                var newfile = sfd.FileName;
                // The template is taken from ExcelTemplate under _BasePath or, when that is empty,
                // under the application base directory with its trailing backslash trimmed, so the
                // path has one separator.
                var tplfile = (string.IsNullOrEmpty(this._BasePath) ? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') : this._BasePath) + @"\ExcelTemplate\ErrorInfoTemplate.xlsx";
                GFileHelper.FileCopy(tplfile, newfile,5);
                if (!_IsNew)
                {
                    // The export edits the copied file in place, so the template itself is left
                    // unchanged.
                    ExportExcelFile(newfile);
                }
                else
                {
                    ExportNewExcelFile(newfile);
                }
                try
                {
                    // If the file cannot be opened with its associated program, the error is
                    // logged and the containing folder is opened instead.
                    System.Threading.Thread.Sleep(100);
                    Process.Start(newfile);
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(ex);
                    Process.Start(Path.GetDirectoryName(newfile));
                }
                // Closes only after a successful export; on an exception the error is shown and
                // the window stays open.
                this.Close();
                
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
            finally
            {
                isOutput = false;
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        public void ExportExcelFile(string filepath)
        {
            using (var doc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(filepath, true))
            {
                _RowsCount = 5;
                // Merges columns A to G for one row per message, e.g. three messages merge rows 5,
                // 6 and 7.
                for (var i = 5; i < _ListErroInfo.Count + 5; i++)
                {
                    OpenXmlHelper.MergeTwoCells(doc, "数据", "A" + i, "G" + i);
                }
                var sdt = OpenXmlHelper.GetFirstSheetData(doc);
                OpenXmlHelper.CellStyleIndex = 1;
                // UpdateTitleText writes the time stamp and messages and moves the cursor past
                // them. With no messages, A2 is not updated and the tables begin at row 5.
                if (_ListErroInfo.Count > 0)
                {
                    UpdateTitleText(sdt, _ListErroInfo);
                }

                foreach (var table in _ListOfErrorDataTables)
                {
                    OpenXmlHelper.ExportDataTable2Excel(table, sdt, _RowsCount);
                    // Moves past the table's rows plus two, e.g. a four-row table written at row 8
                    // puts the next one at row 14.
                    _RowsCount = _RowsCount + table.Rows.Count + 2;
                }
                doc.Close();
            }
        }

       /// <summary>
        /// 添加错误时的下载
       /// </summary>
        /// <param name="filepath"></param>
        public void ExportNewExcelFile(string filepath)
        {
            // Messages and tables are paired by index, which needs equal counts; otherwise the
            // default layout is used.
            if (_ListErroInfo.Count != _ListOfErrorDataTables.Count)
            {
                ExportExcelFile(filepath);
                return;
            }
            using (var doc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(filepath, true))
            {
                _RowsCount = 5;
                var sdt = OpenXmlHelper.GetFirstSheetData(doc);
                OpenXmlHelper.CellStyleIndex = 1;
                OpenXmlHelper.UpdateCellText(sdt, "A2", "制表时间：" + DateTime.Now.ToString("yyyy年MM月dd日HH时"));

                for (var n = 0; n < _ListOfErrorDataTables.Count; n++)
                {
                    var table = _ListOfErrorDataTables[n];
                    // A null table skips both the table and its message, but the label number
                    // still uses n + 1, so the labels can skip numbers, e.g. 1 then 3.
                    if (table == null)//如果该项没有错误,可以过略
                    {
                        continue;
                    }
                    OpenXmlHelper.MergeTwoCells(doc, "数据", "A" + _RowsCount, "G" + _RowsCount);
                    // Label: the item number, a full-width period, an ideographic space and the
                    // message.
                    OpenXmlHelper.UpdateCellText(sdt, "A" + _RowsCount, (n + 1) + "．" + "\u3000  " + _ListErroInfo[n]);
                    // The table starts on the row after its label.
                    _RowsCount++;
                    OpenXmlHelper.ExportDataTable2Excel(table, sdt, _RowsCount);
                    _RowsCount = _RowsCount + table.Rows.Count + 2;
                }

             
                doc.Close();
            }
        }

        private void UpdateTitleText(DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData, List<string> listErrorInfos)
        {
            OpenXmlHelper.UpdateCellText(sheetData, "A2", "制表时间：" + DateTime.Now.ToString("yyyy年MM月dd日HH时"));
            if (listErrorInfos.Count > 0)
            {
                for (var n = 0; n < listErrorInfos.Count; n++)
                {
                    OpenXmlHelper.UpdateCellText(sheetData, "A" + _RowsCount, (n + 1) + "．" + "\u3000  " + listErrorInfos[n]);
                    _RowsCount++;
                }
            }
        }
    }
}
