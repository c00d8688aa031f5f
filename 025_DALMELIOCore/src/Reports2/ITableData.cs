/*
 * A report item that is also a table and carries a Connection string.
 */
namespace DALMELIO.Core.Reports2
{
    public interface ITableData : ITable, IReportItem
    {
        /// <summary>
        /// SQL语句
        /// </summary>
        string Connection { get; set; }
    }
}
