using System.Windows.Controls;

namespace DALMELIO.Controls.GridExtra
{
    /// <summary>
    /// Grid base of 011's GroupListLayout and ItemListLayout (which add nothing to it).
    /// </summary>
    public class ResponsiveGrid : Grid
    {
    }
}
