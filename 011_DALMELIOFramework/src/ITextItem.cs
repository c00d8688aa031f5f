/*
 * Report item whose content is a single Text string.
 */
namespace DALMELIO.Framework
{
    public interface ITextItem : IReportItem
    {
        string Text { get; set; }
    }
}
