/*
 * Declares a service type that has only a parameterless constructor.
 */
using DALMELIO.Core.Util;


using System.Windows.Controls;

namespace DALMELIO.Core.Service
{
    public class GEB7GenerateService
    {
        public GEB7GenerateService()
        {
        }
    }
}
