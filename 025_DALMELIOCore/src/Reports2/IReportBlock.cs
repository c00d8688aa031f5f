/*
 * A report item that holds child report items and a recursion flag.
 */
using System.Collections.Generic;

namespace DALMELIO.Core.Reports2
{
    public interface IReportBlock : IReportItem
    {
        List<IReportItem> ReportItems { get; set; }
        bool Recursive { get; set; }
    }
}
