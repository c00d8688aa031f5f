// Replacement for ICSharpCode.Core: a doozer builds the item for a codon of its name.
using System.Collections;

namespace ICSharpCode.Core
{
    public interface IDoozer
    {
        bool HandleConditions { get; }

        object BuildItem(object caller, Codon codon, ArrayList subItems);
    }

    /// <summary>Builds an instance of the class named in the codon's "class" attribute.</summary>
    public class ClassDoozer : IDoozer
    {
        public bool HandleConditions
        {
            get { return false; }
        }

        public object BuildItem(object caller, Codon codon, ArrayList subItems)
        {
            return codon.AddIn.CreateObject(codon.Properties["class"]);
        }
    }
}
