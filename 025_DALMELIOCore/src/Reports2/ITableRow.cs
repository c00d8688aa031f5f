using System.Collections.Generic;

namespace DALMELIO.Core.Reports2
{
    /// <summary>
    /// Rows nest through Rows. PIndexFilter mirrors the one on IDataSource for filtering children
    /// by the parent.
    /// </summary>
    public interface ITableRow
    {
        /// <summary>
        /// 是否有递归的子行
        /// </summary>
        bool Recursive { get; set; }

        /// <summary>
        /// 单元格列表
        /// </summary>
        List<ITableCell> RowCells { get; set; }

        /// <summary>
        /// 对应的数据源
        /// </summary>
        string DataSource { get; set; }

        /// <summary>
        /// 子行列表
        /// </summary>
        List<ITableRow> Rows { get; set; }
        /// <summary>
        /// 如果没有数据，是否跳过本行
        /// </summary>
        string Visible { get; set; }

        bool ContinueIndex { get; set; }

        int RowDataMaxIndex { get; set; }
        /// <summary>
        /// 子行根据父行的值动态过滤条件
        /// </summary>
        string PIndexFilter { get; set; }
    }
}
