/*
 * Exposes ResponsiveGrid under this namespace without changing any behavior.
 */
using DALMELIO.Controls.GridExtra;

namespace DALMELIO.Framework
{
    public class GroupListLayout : ResponsiveGrid
    {
    }
}
