/*
 * A report item whose content is a single text string.
 */
namespace DALMELIO.Core.Reports2
{
    public interface ITextItem : IReportItem
    {
        string Text { get; set; }
    }
}
