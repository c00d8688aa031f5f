using System.Collections.Generic;
using System.Linq;
using ICSharpCode.Core;

namespace DALMELIO.BQItem2
{
    /// <summary>
    /// A business check contributed by another add-in (a &lt;Class&gt; codon under a path such as
    /// "清单检查"); Excute returns false to stop the import.
    /// </summary>
    public abstract class BusinessCommand
    {
        public abstract bool Excute(string file);
    }

    /// <summary>Builds the business commands the loaded add-ins put under a path.</summary>
    public static class AddInHelper
    {
        public static List<BusinessCommand> BuildBusinessItems(string path)
        {
            try
            {
                return AddInTree.BuildItems<object>(path, null, false).OfType<BusinessCommand>().ToList();
            }
            catch (TreePathNotFoundException)
            {
                return new List<BusinessCommand>();
            }
        }
    }
}
