using System;
using System.Collections.Generic;
using System.Xml.Linq;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Borders;
using iText.Kernel.Pdf.Tagutils;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Navigation;
using iText.Kernel.Geom;
using iText.Layout.Properties;
#if NETFRAMEWORK
using iText.Layout.Font;
#endif

namespace DALMELIO.Framework
{
    public  class TableData : ITableData, ITable, IReportItem
    {

        public IReport Report { get; set; }

        public string ParametersStr { get; set; }

        public int TotalTablePageNumber { get; set; } = 0;

        public int CurrentTablePageNumber { get; set; } = 0;

        public float SpacingBefore { get; set; } = 0;

        public float SpacingAfter { get; set; } = 0;

        public int TableAlign { get; set; } = 1;

        public float TableWidth { get; set; } = 540;

        public string Visible { get; set; } = bool.TrueString;

        public List<ITableRow> Rows { get; set; } = new List<ITableRow>();

        public TableData(XElement reportItem, IReport report)
        {
            this.Report = report;
            XMLConfig = reportItem;
            HeaderRow = 0;
            FooterRow = 0;
            FillFromXML(reportItem);
        }
        public string Outline { get; set; }
        public PdfOutline ParentOutline { get; set; }

        public string TagName { get; set; }

        public int HeaderRow { get; set; }

        public int FooterRow { get; set; }

        public string Name { get; set; }

        public string Connection { get; set; }

        public string DataSourceStr { get; set; }
        public IDataSource ParentDataSource { get; set; }
        public int ColumnCount { get; set; }

        public float[] ColumnWidths { get; set; }

        public XElement XMLConfig { get; set; }

        private void FillFromXML(XElement itemData)
        {
            XNamespace aw = itemData.Name.Namespace;
            if (itemData.Attribute("Name") != null)
            {
                Name = itemData.Attribute("Name").Value;
            }
            if (itemData.Attribute("SpacingBefore") != null)
            {
                SpacingBefore = Convert.ToSingle(itemData.Attribute("SpacingBefore").Value);
            }
            if (itemData.Attribute("SpacingAfter") != null)
            {
                SpacingAfter = Convert.ToSingle(itemData.Attribute("SpacingAfter").Value);
            }
            ColumnCount = Convert.ToInt16(itemData.Attribute("ColumnCount").Value);
            if (itemData.Attribute("TableWidth") != null)
            {
                TableWidth = Convert.ToSingle(itemData.Attribute("TableWidth").Value);
            }

            TagName = itemData.Name.ToString();
            if (itemData.Attribute("DataSource") != null)
            {
                DataSourceStr = (itemData.Attribute("DataSource").Value);
            }

            if (itemData.Attribute("Parameters") != null)
            {
                ParametersStr = itemData.Attribute("Parameters").Value;
            }
            if (itemData.Attribute("HeaderRow") != null)
            {
                HeaderRow = Convert.ToInt32(itemData.Attribute("HeaderRow").Value);
            }
            if (itemData.Attribute("FooterRow") != null)
            {
                FooterRow = Convert.ToInt32(itemData.Attribute("FooterRow").Value);
            }
            ColumnWidths = StringArray.GetWidths(itemData.Attribute("ColumnWidths").Value);
            if (itemData.Attribute("TableAlign") != null)
            {
                switch (itemData.Attribute("TableAlign").Value.ToString())
                {
                    case "left":
                        TableAlign = 0;
                        break;
                    case "right":
                        TableAlign = 2;
                        break;
                    case "center":
                        TableAlign = 1;
                        break;
                }
            }
            if (itemData.Attribute("Outline") != null)
            {
                Outline = (itemData.Attribute("Outline").Value);
            }
            foreach (XElement row in itemData.Elements(aw + "Row"))
            {
                ITableRow tableRow = new TableRow(row);
                Rows.Add(tableRow);
            }

        }
        
        private void GetRowPDFElment(Table table, ITableRow row, IDataSource rowData)
        {
            try
            {
                if (row != null)
                {
                    foreach (ITableCell cell in row.RowCells)
                    {
                        if (string.IsNullOrEmpty(cell.Binding))
                        {
                            Cell iCell = cell.GetCellWithOutParserValue(cell.XMLConfig.Value, rowData, this);
                            table.AddCell(iCell);
                        }
                        else
                        {
                            if (cell.Binding.Equals("@CurrentPage"))
                            {
                                Cell iCell = cell.GetCell(CurrentTablePageNumber.ToSafeString(), rowData, this);
                                table.AddCell(iCell);
                            }
                            else if (cell.Binding.Equals("@TotalPage"))
                            {
                                Cell iCell = cell.GetCell(TotalTablePageNumber.ToSafeString(), rowData, this);
                                table.AddCell(iCell);
                            }
                            else
                            {
                                Cell iCell = cell.GetCell(cell.Binding, rowData, this);
                                table.AddCell(iCell);
                            }
                        }
                    }
                    int index = 0;
                    foreach (ITableRow childRow in row.Rows)
                    {
                        GetRowsPDFElment(table, childRow, rowData);
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GetRowsPDFElment(Table table, ITableRow row, IDataSource data)
        {
            try
            {
                if (!string.IsNullOrEmpty(row.Visible))
                {
                    bool isVisible = BindingParser.Parser(row.Visible, data).ToSafeBoolean();
                    if (!isVisible)
                        return;
                }
                if (string.IsNullOrEmpty(row.DataSource))
                {
                    GetRowPDFElment(table, row, data);
                }
                else
                {
                    DBConnHelper dBConnHelper = new DBConnHelper(Report, Report.Connection, data.Parameters, Report.ConnType);
                    IListDataSource dataSource = dBConnHelper.CreateListDataSource(row.DataSource, data, row.Name, row.ParametersStr);
                    dBConnHelper.Dispose(); 
                    if (dataSource != null)
                    {
                        for (int j = 0; j < dataSource.Count; j++)
                        {
                            IDataSource rowData = dataSource[j];
                            GetRowPDFElment(table, row, rowData);
                            if (row.Recursive)
                            {
                                DBConnHelper dBConnHelper2 = new DBConnHelper(Report, Report.Connection, rowData.Parameters, Report.ConnType);
                                bool canRecursive = dBConnHelper2.CanRecursive(row.RecursiveCmd, row.RecursiveCmdParametersStr);
                                dBConnHelper2.Dispose();
                                if (canRecursive)
                                {
                                    GetRowsPDFElment(table, row, rowData);
                                }
                            }
                            rowData.Dispose();
                        } 
                        dataSource.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void GetPDFElement(iText.Layout.Document document)
        {
            TotalTablePageNumber = 1;
            CurrentTablePageNumber = 1;
            IDataSource dataSource=null;

            if (string.IsNullOrEmpty(DataSourceStr))
            {
                dataSource = ParentDataSource;
            }
            else
            {
                DBConnHelper dBConnHelper = new DBConnHelper(Report, Report.Connection, ParentDataSource.Parameters, Report.ConnType);
                dataSource = dBConnHelper.CreateDataSource(DataSourceStr, ParentDataSource);
                dBConnHelper.Dispose();
            }
            UnitValue[] ves = UnitValue.CreatePercentArray(ColumnWidths);
            Table table = new Table(ves).SetWidth(XMLConfig.Attribute("TableWidth") != null ? TableWidth : document.GetPdfDocument().GetDefaultPageSize().GetWidth() - 60).SetFixedLayout();
            table.SetMarginTop(SpacingBefore).SetMarginBottom(SpacingAfter);
            if (XMLConfig.Attribute("TableAlign") != null)
            {
                table.SetHorizontalAlignment(TableAlign == 0 ? HorizontalAlignment.LEFT : TableAlign == 2 ? HorizontalAlignment.RIGHT : HorizontalAlignment.CENTER);
            }
            PdfOutline tableOutline = null;
            if (!string.IsNullOrEmpty(Outline))
            {
                tableOutline = ParentOutline.AddOutline(BindingParser.Parser(Outline, dataSource));
                string tableregionstiteDestinationGuid = Guid.NewGuid().ToSafeString();
                PdfDestination pdfDestinationForm12 = PdfDestination.MakeDestination(new PdfString(tableregionstiteDestinationGuid));
                table.SetDestination(tableregionstiteDestinationGuid);
                tableOutline.AddDestination(pdfDestinationForm12);
            }

            foreach (ITableRow row in this.Rows)
            {
                GetRowsPDFElment(table, row,dataSource);
            }
            document.Add(table);
            if (!string.IsNullOrEmpty(DataSourceStr))
            {
                dataSource.Dispose();
            }
        }

    }
}
