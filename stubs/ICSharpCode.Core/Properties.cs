// Replacement for ICSharpCode.Core: the attribute set of a codon (string keys and values; a missing key reads as "").
using System.Collections.Generic;

namespace ICSharpCode.Core
{
    public class Properties
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get { string v; return values.TryGetValue(key, out v) ? v : string.Empty; }
            set { values[key] = value; }
        }
    }
}
