/*
 * Adds no members to ResponsiveGrid and only gives it this namespace's type name.
 */
namespace DALMELIO.Framework {
    public class ItemListLayout : DALMELIO.Controls.GridExtra.ResponsiveGrid {
    }
}
