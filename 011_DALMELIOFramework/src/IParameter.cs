/*
 * Name/value string pair; IReportParameters.GetParameters returns lists of these.
 */
namespace DALMELIO.Framework
{
    public interface IParameter
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
