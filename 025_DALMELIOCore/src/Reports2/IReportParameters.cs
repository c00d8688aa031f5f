/*
 * Returns a parameter list for the report template at the given path.
 */
using System.Collections.Generic;
namespace DALMELIO.Core.Reports2
{
    public interface IReportParameters
    {
        List<IParameter> GetParameters(string reportTemplatePath);
    }
}
