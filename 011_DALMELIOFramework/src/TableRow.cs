using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Represents a group of valid data
    /// which is retrieved from datasource
    /// by sql statement.
    /// </summary>
    class TableRow : ITableRow
    {
        /// <summary>
        /// Gets or sets whether to use recursive
        /// data.
        /// </summary>
        public bool Recursive { get; set; }

        /// <summary>
        /// Gets or sets the recursive command
        /// which is used to retrieve data
        /// recursively.
        /// </summary>
        public string RecursiveCmd { get; set; }

        /// <summary>
        /// Gets or sets the parameters
        /// for the recursive command.
        /// </summary>
        public string RecursiveCmdParametersStr { get; set; }

        /// <summary>
        /// Gets or sets whether to skip empty row
        /// or calculate data in recursion.
        /// </summary>
        public bool ContinueIndex { get; set; }

		/// <summary>
        /// Gets or sets whether the row will be
        /// visible in table or not.
        /// </summary>
		public string Visible { get; set; }

        /// <summary>
        /// Gets or sets the index of the last
        /// item in datasource.
        /// </summary>
        public int RowDataMaxIndex { get; set; }

		/// <summary>
        /// Gets or sets the filter condition
        /// which can be used to filter data.
        /// </summary>
        public string PIndexFilter { get; set; }

        /// <summary>
        /// Gets or sets data source for the row
        /// from which the fields will be retrieved.
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        /// Gets or sets the parameters of the query.
        /// </summary>
        public string ParametersStr { get; set; }

        /// <summary>
        /// Gets or sets the name of the row.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets a list of cells which are 
        /// in the row.
        /// </summary>
        public List<ITableCell> RowCells
        {
            get { return _RowCells; }
            set { _RowCells = value; }
        }
        private List<ITableCell> _RowCells;

        /// <summary>
        /// Gets or sets sub-rows in the row.
        /// </summary>
        public List<ITableRow> Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }
        /// <summary>
        /// Starts as an empty list so FillfromXML can add sub-rows directly. RowCells, by contrast,
        /// stays null until FillfromXML assigns it.
        /// </summary>
        private List<ITableRow> _Rows = new List<ITableRow>();

        /// <summary>
        /// Initializes the instance of TableRow class.
        /// </summary>
        /// <param name="row"></param>
        public TableRow(XElement row)
        {
            // Sets the default before parsing, so a Recursive attribute in the XML can still
            // override it.
            Recursive = false;
            FillfromXML(row);
        }

        /// <summary>
        /// Fills an instance with data
        /// from an XML document.
        /// </summary>
        /// <param name="row"></param>
        private void FillfromXML(XElement row)
        {
            // Child Cell and Row elements are looked up in the row's own namespace. Plain names
            // would find nothing in a namespaced layout.
            XNamespace ge = row.Name.Namespace;

            // Every attribute is optional. A missing one leaves its property at the default: null
            // for strings, false for bools.
            if (row.Attribute("Name") != null)
            {
                Name = row.Attribute("Name").Value;
            }
            if (row.Attribute("DataSource") != null)
            {
                DataSource = row.Attribute("DataSource").Value;
            }
            if (row.Attribute("Parameters") != null)
            {
                ParametersStr = row.Attribute("Parameters").Value;
            }

            #region Recursive Reported
            if (row.Attribute("Recursive") != null)
            {
                Recursive = row.Attribute("Recursive").Value.ToSafeBoolean(false);
            }
            if (row.Attribute("RecursiveCmd") != null)
            {
                RecursiveCmd = row.Attribute("RecursiveCmd").Value;
            }
            if (row.Attribute("RecursiveCmdParametersStr") != null)
            {
                RecursiveCmdParametersStr = row.Attribute("RecursiveCmdParametersStr").Value;
            }
            if (row.Attribute("ContinueIndex") != null)
            {
                ContinueIndex = row.Attribute("ContinueIndex").Value.ToSafeBoolean(false);
            }
            #endregion

            #region Visibility
            if (row.Attribute("Visible") != null)
            {
                Visible = row.Attribute("Visible").Value;
            }

            if (row.Attribute("PIndexFilter") != null)
            {
                PIndexFilter = row.Attribute("PIndexFilter").Value;
            }
            #endregion

            // Cells 
            List<ITableCell> cells = new List<ITableCell>();
            // Only direct Cell children are read, and they keep their document order.
            foreach (XElement c in row.Elements(ge + "Cell"))
            {
                ITableCell cell = new TableCell(c);
                cells.Add(cell);
            }
            // Always replaced with a new list, which is empty when the row has no Cell elements.
            RowCells = cells;

            // Sub-Rows
            foreach (XElement r in row.Elements(ge + "Row"))
            {
                // Each sub-row parses its own children, so nesting depth follows the XML. Only
                // direct Row children are added at this level.
                ITableRow nrow = new TableRow(r);
                this.Rows.Add(nrow);
            }
        }
    }
}
