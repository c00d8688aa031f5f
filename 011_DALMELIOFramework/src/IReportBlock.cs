/*
 * Report item that holds child report items plus a Recursive flag.
 */
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public interface IReportBlock : IReportItem
    {
       
        List<IReportItem> ReportItems { get; set; }
        bool Recursive { get; set; } //True|False。
    }
}
