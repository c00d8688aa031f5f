/*
 * Empty abstract region module, usable only as an IRegionModule base type.
 */
namespace DALMELIO.Framework
{
    public abstract class GZBRegionModule : IRegionModule
    {
        
    }
}
