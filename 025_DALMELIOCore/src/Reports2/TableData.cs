/*
 * Builds a PDF table from an XML report item and adds it to an iTextSharp document. The
 * constructor reads the item's attributes and nested Row elements into fields. GetPDFElement then
 * resolves the table's data source and adds an optional bookmark. It walks the row tree through
 * GetRowsPDFElment and GetRowPDFElment, which call each other recursively: the first decides
 * visibility and expands a row once per record, the second emits cells and descends into child
 * rows. The counters No, CurrentTablePageNumber, TotalTablePageNumber and lastRowIndex are shared
 * across that walk. A TableHeaderFooterEvent is registered on the report's page events while the
 * table is added, and removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text.html;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Core.Reports2
{
    public class TableData : ITableData
    {
        public int TotalTablePageNumber { get; set; }
        public int CurrentTablePageNumber { get; set; }
        /// <summary>
        /// Start index handed to a row whose ContinueIndex is set. It is written only in
        /// GetRowPDFElment from the previous sibling's RowDataMaxIndex, so it keeps its value
        /// between rows and between GetPDFElement calls.
        /// </summary>
        private int lastRowIndex = 0;

        public DALMELIO.Core.Reports2.IReport Report { get; set; }


        /// <summary>
        /// Horizontal alignment passed to PdfPTable: 0 for left, 1 for center, 2 for right, as
        /// mapped in FillfromXML; the default 1 centers the table.
        /// </summary>
        private int _TableAlign = 1;
        /// <summary>
        /// Absolute width in points, applied because GetPDFElement sets LockedWidth.
        /// </summary>
        private float _TableWidth = 540;
        private string _Name = "Default TableDataSQL Report Item Name";

        List<IParameter> _parameters = null;
        float _SpacingBefore = 0;
        float _SpacingAfter = 0;
        string _Connection = "";
        int _ColumnCount = 0;
        /// <summary>
        /// Relative column widths handed to PdfPTable.SetWidths; iText expects one entry per
        /// column, so this must agree with ColumnCount.
        /// </summary>
        int[] _columnWidths;
        List<ITableRow> _Rows = null;
        XElement _XMLConfig;


        public TableData(XElement reportItem, IReport report)
        {
            this.Report = report;

            _XMLConfig = reportItem;
            // Zero header and footer rows means nothing repeats across pages unless the XML sets
            // HeaderRow or FooterRow; FillfromXML runs next and can overwrite these.
            this.HeaderRow = 0;
            this.FooterRow = 0;

            FillfromXML(reportItem);
                  
            No = 0;
            TotalTablePageNumber = 1;
            CurrentTablePageNumber = 1;
        }

        /// <summary>
        /// Running number for cells bound to "No++". It is reset only at the start of
        /// GetPDFElement, so numbering runs through the whole table rather than restarting per row.
        /// </summary>
        public int No { get; set; }


        /// <summary>
        /// Name of a field looked up in the table's data source; the value found becomes the
        /// bookmark title in GetPDFElement.
        /// </summary>
        public string Outline { get; set; }

        public PdfOutline ParentOutline { get; set; }


        public List<IParameter> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public float SpacingBefore
        {
            get { return _SpacingBefore; }
            set { _SpacingBefore = value; }
        }

        public float SpacingAfter
        {
            get { return _SpacingAfter; }
            set { _SpacingAfter = value; }
        }

        public int TableAlign
        {
            get { return _TableAlign; }
            set { _TableAlign = value; }
        }

        public float TableWidth
        {
            get { return _TableWidth; }
            set { _TableWidth = value; }
        }


        /// <summary>
        /// Set from XName.ToString, so a namespaced element yields the "{namespace}local" form.
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// HeaderRow and FooterRow count table rows to repeat on each page; GetPDFElement applies
        /// them only when the table has more rows than their sum.
        /// </summary>
        public int HeaderRow { get; set; }

        public int FooterRow { get; set; }


        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Visible { get; set; }
        public string Connection
        {
            get { return _Connection; }
            set { _Connection = value; }
        }

        /// <summary>
        /// Data source definition passed to DBConnHelper.CreateDataSource; when empty, the table
        /// uses ParentDataSource directly.
        /// </summary>
        public string DataSourceStr { get; set; }

        /// <summary>
        /// Parent data source, must link from report level
        /// </summary>
        public DALMELIO.Core.Reports2.IDataSource ParentDataSource { get; set; }


        public int ColumnCount
        {
            get { return _ColumnCount; }
            set { _ColumnCount = value; }
        }

        public int[] ColumnWidths
        {
            get { return _columnWidths; }
            set { _columnWidths = value; }
        }

        public List<ITableRow> Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }

        public XElement XMLConfig
        {
            get { return _XMLConfig; }
            set { _XMLConfig = value; }
        }

        /// <summary>
        /// Optional attributes keep their field defaults when absent. ColumnCount and ColumnWidths
        /// are read without a null check, so a missing attribute ends in a NullReferenceException.
        /// </summary>
        private void FillfromXML(XElement itemData)
        {
            // Row children are looked up in the item element's own namespace, so Row elements in
            // any other namespace are not picked up.
            XNamespace ns = itemData.Name.Namespace;

            if (itemData.Attribute("SpacingBefore") != null)
            {
                _SpacingBefore = Convert.ToSingle(itemData.Attribute("SpacingBefore").Value);
            }

            if (itemData.Attribute("SpacingAfter") != null)
            {
                _SpacingAfter = Convert.ToSingle(itemData.Attribute("SpacingAfter").Value);
            }

            // Convert.ToInt16 throws OverflowException for values above 32767.
            _ColumnCount = Convert.ToInt16(itemData.Attribute("ColumnCount").Value);

            if (itemData.Attribute("TableWidth") != null)
            {
                _TableWidth = Convert.ToSingle(itemData.Attribute("TableWidth").Value);
            }

			TagName = itemData.Name.ToString();
            if (itemData.Attribute("DataSource") != null)
            {
                // to prepair for generating data source on run time
                DataSourceStr = itemData.Attribute("DataSource").Value;
            }

            if (itemData.Attribute("HeaderRow") != null)
            {
                HeaderRow = Convert.ToInt32(itemData.Attribute("HeaderRow").Value);
            }

            if (itemData.Attribute("FooterRow") != null)
            {
                FooterRow = Convert.ToInt32(itemData.Attribute("FooterRow").Value);
            }

            _columnWidths = StringArray.GetWidths(itemData.Attribute("ColumnWidths").Value);

            if (itemData.Attribute("TableAlign") != null)
            {
                // Matching is case-sensitive, and any other value such as "Left" leaves the
                // alignment at its current value, centered by default.
                switch (itemData.Attribute("TableAlign").Value.ToString())
                {
                    case "left":
                        _TableAlign = 0;
                        break;

                    case "right":
                        _TableAlign = 2;
                        break;

                    case "center":
                        _TableAlign = 1;
                        break;
                }
            }

            if (itemData.Attribute("Outline") != null)
            {
                this.Outline = itemData.Attribute("Outline").Value;
            }

            List<ITableRow> rows = new List<ITableRow>();
            foreach (var xRow in itemData.Elements(ns + "Row"))
            {
                ITableRow tableRow = new TableRow(xRow);
                rows.Add(tableRow);
            }

            // Replaces any earlier row list with the rows parsed from this element, in document
            // order.
            _Rows = rows;

        }

        private void GetRowPDFElment(PdfPTable table, ITableRow row, IDataSource rowData)
        {
            try
            {

                if (rowData != null && row != null)
                {
                    // store group data last index
                    rowData.PIndexFilter = row.PIndexFilter;
                }

                if (row != null)
                {
                    foreach (ITableCell cell in row.RowCells)
                    {
                        if (string.IsNullOrEmpty(cell.Binding))
                        {
                            // Static cell: the cell element's concatenated text is used and no
                            // data source is passed.
                            PdfPCell tableCell = cell.GetCell(cell.XMLConfig.Value, null, this);

                            table.AddCell(tableCell);
                            continue;
                        }

                        if (cell.Binding.Equals("No++"))
                        {
                            // Incremented before use, so the first numbered cell shows 1, the next
                            // 2, and so on across all rows.
                            No++;
                            PdfPCell tableCell = cell.GetCell( (No).ToSafeString(), rowData, this);
                            table.AddCell(tableCell);
                            continue;
                        }
                        // continue paging
                        if (cell.Binding.Equals("@CurrentPage" ))
                        {
                            
                            // The counter is read while the cell is built, which happens before
                            // the table is added to the document.
                            PdfPCell tableCell = cell.GetCell((CurrentTablePageNumber).ToSafeString() , rowData, this);
                            table.AddCell(tableCell);
                            continue;
                        }

                        // continue paging
                        if ( cell.Binding.Equals("@TotalPage") )
                        {
                            PdfPCell tableCell = cell.GetCell((TotalTablePageNumber).ToSafeString() , rowData, this);
                            table.AddCell(tableCell);
                            continue;
                        }

                        PdfPCell tableCell2 = cell.GetCell(cell.Binding, rowData,this);
                        table.AddCell(tableCell2);
                    }

                    // Position among sibling rows; the first child never continues from a sibling
                    // and uses whatever lastRowIndex already holds.
                    int rowindex = 0;
                    foreach (ITableRow r in row.Rows)
                    {
                        // A child row can continue numbering after its previous sibling. For
                        // example, a sibling whose last record had index 4 makes this row start at
                        // 5. A sibling with no records passes on the start it was given, or 0
                        // when it does not continue.
                        if( r.ContinueIndex && rowindex > 0)
                        {
                            lastRowIndex = row.Rows[rowindex - 1].RowDataMaxIndex + 1;
                        }

                        // For every inner Row recursively add PdfPCell
                        GetRowsPDFElment(table, r, rowData);

                        rowindex++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown unchanged, so a failure in any nested row aborts the whole
                // table.
                GEB7Logger.Debug("GetRowPDFElment() fail,error:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Skips the row when its Visible field evaluates false. A row without a DataSource is
        /// emitted once with the parent data; otherwise it is emitted once per record, each record
        /// getting an Index and, in Recursive mode, being expanded again as the parent of the same
        /// row.
        /// </summary>
        private void GetRowsPDFElment(PdfPTable table, ITableRow row, IDataSource data)
        {
            try
            {
                // Visible names a field in the parent data; the row and all its children are
                // skipped unless that value converts to true.
                if (!string.IsNullOrEmpty(row.Visible) && !data.GetValue(row.Visible).ToSafeBoolean())
                {
                    // stop by Visible field value
                    return;
                }

                DBConnHelper db = new DBConnHelper(this.Report.Connection, this.Report.Parameters, this.Report.ConnType);
                if (string.IsNullOrEmpty(row.DataSource))
                {
                    // this row is no data source 
                    GetRowPDFElment(table, row, data);
                }
                else
                {
                    // The parent record is passed in so the row's source can be built relative to
                    // it.
                    IListDataSource rowDataSource = db.CreateListDataSource(row.DataSource, data);
                    if (rowDataSource != null)
                    {
                        // There is TableRow Filter value
                        for (int i = 0; i < rowDataSource.Count; i++)
                        {
                            IDataSource rowData = rowDataSource[i];
                            // Example: lastRowIndex 5 and three records give indexes 5, 6 and 7,
                            // leaving RowDataMaxIndex at 7, so a following continuing sibling
                            // starts at 8.
                            if (row.ContinueIndex)
                            {
                                rowData.Index = lastRowIndex + i;
                            }
                            else
                            {
                                rowData.Index = i;
                            }
                            row.RowDataMaxIndex = rowData.Index;

                            // Add TableCell with bingding data
                            GetRowPDFElment(table, row, rowData);

                            if (row.Recursive && rowData.CanRecursive(row.DataSource))
                            {
                                // recursive mode 设置内外层关系 拼成一个递归关系 ，内存溢出
                                GetRowsPDFElment(table, row, rowData);
                            }
                        }
                    }

                    // With no records, a following ContinueIndex sibling starts where this row
                    // would have started (0 when this row does not continue), not at a stale value.
                    if (rowDataSource == null || rowDataSource.Count == 0)
                    {
                        // Example: a continuing row given lastRowIndex 5 stores 4, so the next
                        // continuing sibling computes 4 + 1 = 5; a non-continuing row stores -1,
                        // giving 0.
                        row.RowDataMaxIndex = row.ContinueIndex ? lastRowIndex - 1 : -1;
                    }
                }
            }
            catch (Exception ex)
            {
                GEB7Logger.Debug("GetRowsPDFElment Exception:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Main table PDF Element factory method.
        /// </summary>
        /// <param name="document">
        /// pdf document the table is added to
        /// </param>
        public void GetPDFElement(iTextSharp.text.Document document)
        {
            // Reset so each call numbers rows and counts pages from the start.
            No = 0;
            TotalTablePageNumber = 1;
            CurrentTablePageNumber = 1;
			
				DBConnHelper db = new DBConnHelper(this.Report.Connection, this.Report.Parameters, this.Report.ConnType);
				IDataSource data = null;
				if (string.IsNullOrEmpty(this.DataSourceStr))
				{
					data = ParentDataSource;
				}
				else
				{
					data = db.CreateDataSource(this.DataSourceStr, ParentDataSource);
				}

				if (!string.IsNullOrEmpty(this.Outline))
				{
					string uuid = Guid.NewGuid().ToSafeString();
					// A one-space chunk carries a named destination at the current position; a new
					// GUID keeps the name unique per table so the bookmark jumps here.
					document.Add(new iTextSharp.text.Chunk(" ").SetLocalDestination(uuid));
					// The PdfOutline constructor attaches the entry under ParentOutline, so the
					// object need not be kept.
					new PdfOutline(ParentOutline, PdfAction.GotoLocalPage(uuid, false), data.GetValue(this.Outline));
				}

				PdfPTable table = new PdfPTable(_ColumnCount);
				table.ElementComplete = false;
				// Without LockedWidth, iText would treat the width as a percentage instead of
				// using TotalWidth in points.
				table.LockedWidth = true;
				table.TotalWidth = this._TableWidth;
				table.HorizontalAlignment = this._TableAlign;
				table.SetWidths(this._columnWidths);
				table.SpacingBefore = this._SpacingBefore;
				table.SpacingAfter = this._SpacingAfter;

				if(this.Report.PageEvents == null)
				{
					this.Report.PageEvents = new DALMELIO.Core.Reports2.PageEvents.PageEventsManger();
				}

				// Registered before the rows are built and the table is added, so pages started
				// while adding this table advance its counters.
				var pageEvent = new TableHeaderFooterEvent(this, this.Report.PageEvents);
				pageEvent.HeaderFont = iTextSharp.text.FontFactory.GetFont("Courier-Bold", 10, iTextSharp.text.Font.BOLD);

				this.Report.PageEvents.Events.Add(pageEvent);

            foreach (var row in _Rows)
            {
                GetRowsPDFElment(table, row, data);
            }

            // Pads a partly filled last row with default cells so the trailing cells are still
            // output.
            table.CompleteRow();

            // Example: HeaderRow 1 and FooterRow 1 need at least 3 rows; with exactly 2 rows
            // neither is applied.
            if (this.HeaderRow + this.FooterRow > 0 && table.Rows.Count > this.HeaderRow + this.FooterRow)
            {
                table.HeaderRows = this.HeaderRow;
                table.FooterRows = this.FooterRow;
            }
            table.ElementComplete = true;

            document.Add(table);

            // Called directly to write the final page total into the event's template, then
            // removed so later tables do not advance this table's counters.
            pageEvent.OnCloseDocument(this.Report.PageEvents.PagePdfWriter, document);
            this.Report.PageEvents.Events.Remove(pageEvent);
        }
    }
}
