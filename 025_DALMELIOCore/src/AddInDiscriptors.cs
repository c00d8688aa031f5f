using DALMELIO.Core.Command;
using ICSharpCode.Core;
using System.Collections;

namespace DALMELIO.Core
{
    /// <summary>A &lt;NavPad id NavStyle="x.json"/&gt; codon.</summary>
    public class NavPadDiscriptor
    {
        public NavPadDiscriptor(Codon codon)
        {
            Codon = codon;
        }

        public Codon Codon { get; private set; }
    }

    /// <summary>A &lt;ToolPad id ToolStyle="x.json" class="..."/&gt; codon.</summary>
    public class ToolPadDiscriptor
    {
        public ToolPadDiscriptor(Codon codon)
        {
            Codon = codon;
        }

        public Codon Codon { get; private set; }
    }

    /// <summary>Doozer registered as "NavPad".</summary>
    public class NavPadDoozer : IDoozer
    {
        /// <summary>
        /// False: the add-in tree evaluates the codon's conditions itself before calling BuildItem.
        /// </summary>
        public bool HandleConditions { get { return false; } }

        public object BuildItem(object caller, Codon codon, ArrayList subItems)
        {
            // Only wraps the codon; reading its style and class attributes is left to whoever
            // takes the descriptor. Sub-items are ignored.
            return new NavPadDiscriptor(codon);
        }
    }

    /// <summary>Doozer registered as "ToolPad".</summary>
    public class ToolPadDoozer : IDoozer
    {
        public bool HandleConditions { get { return false; } }

        public object BuildItem(object caller, Codon codon, ArrayList subItems)
        {
            return new ToolPadDiscriptor(codon);
        }
    }
}
