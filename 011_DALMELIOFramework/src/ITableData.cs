/*
 * Table report item with a connection string and table page counters.
 */
namespace DALMELIO.Framework
{
    public interface ITableData : ITable, IReportItem
    {
        string Connection { get; set; }
        int TotalTablePageNumber { get; set; }
        int CurrentTablePageNumber { get; set; }
    }
}
