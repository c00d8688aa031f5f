/*
 * Rows nest: each holds cells and child Rows, may be Recursive with a command and parameter
 * string, and keeps visibility as a string.
 */
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public interface ITableRow
    {
        bool Recursive { get; set; }
        string RecursiveCmd { get; set; }
        string RecursiveCmdParametersStr { get; set; }
        List<ITableCell> RowCells { get; set; }
        string DataSource { get; set; }
        List<ITableRow> Rows { get; set; }
        string Visible { get; set; }
        string ParametersStr { get; set; }
        string Name { get; set; }
    }
}
