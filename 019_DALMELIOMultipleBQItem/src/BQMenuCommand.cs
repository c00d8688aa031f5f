/*
 * Declares the handler signature for commands run from a BQNavMenu.
 */
namespace DALMELIO.MultipleBQItem
{
    public delegate void BQMenuCommand(BQNavMenu sender);
}
