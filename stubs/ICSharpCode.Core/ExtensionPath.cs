// Replacement for ICSharpCode.Core: the codons one add-in puts under one path.
using System.Collections.Generic;

namespace ICSharpCode.Core
{
    public class ExtensionPath
    {
        public ExtensionPath(string name, AddIn addIn)
        {
            Name = name;
            AddIn = addIn;
            Codons = new List<Codon>();
        }

        public string Name { get; private set; }

        public AddIn AddIn { get; private set; }

        public List<Codon> Codons { get; private set; }
    }
}
