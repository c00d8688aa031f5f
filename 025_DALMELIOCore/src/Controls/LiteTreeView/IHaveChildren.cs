/*
 * Exposes a node's child items as a non-generic sequence that tree code can walk.
 */
namespace DALMELIO.Core.Controls.LiteTreeView
{
    using System.Collections;

    
    public interface IHaveChildren
    {
        IEnumerable Children { get; }
        
    }
}
