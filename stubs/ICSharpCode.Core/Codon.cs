// Replacement for ICSharpCode.Core: one element under a <Path> of an .addin file.
namespace ICSharpCode.Core
{
    public class Codon
    {
        public Codon(AddIn addIn, string name, Properties properties)
        {
            AddIn = addIn;
            Name = name;
            Properties = properties;
        }

        public AddIn AddIn { get; private set; }

        /// <summary>The element name; it selects the doozer.</summary>
        public string Name { get; private set; }

        public Properties Properties { get; private set; }

        public override string ToString()
        {
            return "[Codon: name = " + Name + ", id = " + Properties["id"] + ", addIn = " + AddIn.FileName + "]";
        }
    }
}
