// Replacement for ICSharpCode.Core: one add-in read from an .addin XML file
// (<AddIn><Manifest><Identity name/></Manifest><Runtime><Import assembly/></Runtime><Path name><codons/></Path></AddIn>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ICSharpCode.Core
{
    public class AddIn
    {
        readonly List<Runtime> runtimes = new List<Runtime>();

        AddIn()
        {
            Paths = new Dictionary<string, List<Codon>>();
        }

        /// <summary>Full path of the .addin file.</summary>
        public string FileName { get; private set; }

        /// <summary>The add-in name: the Identity name of the manifest, else the file name without extension.</summary>
        public string Name { get; private set; }

        /// <summary>Every loaded add-in is enabled (there is no disabling here).</summary>
        public bool Enabled { get { return true; } }

        /// <summary>Path name (without leading slash) to the codons this add-in puts there.</summary>
        public Dictionary<string, List<Codon>> Paths { get; private set; }

        /// <summary>Creates the class from the first imported assembly that holds it; null when none does.</summary>
        public object CreateObject(string className)
        {
            foreach (var runtime in runtimes)
            {
                var o = runtime.CreateInstance(className);
                if (o != null)
                    return o;
            }
            return null;
        }

        /// <summary>fileName: a full path.</summary>
        public static AddIn Load(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            var addIn = new AddIn { FileName = fileName };
            var root = doc.DocumentElement;
            if (root == null || root.Name != "AddIn")
                throw new CoreException("Not an add-in file: " + fileName);
            string hintPath = Path.GetDirectoryName(fileName);
            var identity = root.SelectSingleNode("Manifest/Identity") as XmlElement;
            addIn.Name = identity != null && identity.HasAttribute("name")
                ? identity.GetAttribute("name")
                : Path.GetFileNameWithoutExtension(fileName);
            foreach (XmlElement import in root.SelectNodes("Runtime/Import"))
                addIn.runtimes.Add(new Runtime(import.GetAttribute("assembly"), hintPath));
            foreach (XmlElement path in root.SelectNodes("Path"))
            {
                string name = path.GetAttribute("name").TrimStart('/');
                List<Codon> codons;
                if (!addIn.Paths.TryGetValue(name, out codons))
                {
                    codons = new List<Codon>();
                    addIn.Paths.Add(name, codons);
                }
                foreach (XmlNode child in path.ChildNodes)
                {
                    var e = child as XmlElement;
                    if (e == null)
                        continue;
                    var props = new Properties();
                    foreach (XmlAttribute a in e.Attributes)
                        props[a.Name] = a.Value;
                    codons.Add(new Codon(addIn, e.Name, props));
                }
            }
            return addIn;
        }
    }
}
