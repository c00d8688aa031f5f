// Replacement for ICSharpCode.Core: one add-in read from an .addin XML file
// (<AddIn name><Manifest><Identity name/></Manifest><Runtime><Import assembly><Doozer name class/></Import></Runtime><Path name><codons/></Path></AddIn>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ICSharpCode.Core
{
    public class AddIn
    {
        AddIn()
        {
            Enabled = true;
            Paths = new Dictionary<string, ExtensionPath>();
            Runtimes = new List<Runtime>();
            Properties = new Properties();
        }

        /// <summary>Full path of the .addin file.</summary>
        public string FileName { get; private set; }

        /// <summary>The add-in name: the Identity name of the manifest, else the file name without extension.</summary>
        public string Name { get; private set; }

        public bool Enabled { get; set; }

        public Properties Properties { get; private set; }

        /// <summary>Path name (without leading slash) to the codons this add-in puts there.</summary>
        public Dictionary<string, ExtensionPath> Paths { get; private set; }

        public List<Runtime> Runtimes { get; private set; }

        /// <summary>Creates the class from the first imported assembly that holds it; null when none does.</summary>
        public object CreateObject(string className)
        {
            foreach (var runtime in Runtimes)
            {
                var o = runtime.CreateInstance(className);
                if (o != null)
                    return o;
            }
            return null;
        }

        public static AddIn Load(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            return Load(doc, Path.GetFullPath(fileName));
        }

        static AddIn Load(XmlDocument doc, string fileName)
        {
            var addIn = new AddIn { FileName = fileName };
            var root = doc.DocumentElement;
            if (root == null || root.Name != "AddIn")
                throw new AddInLoadException("Not an add-in file: " + fileName);
            foreach (XmlAttribute a in root.Attributes)
                addIn.Properties[a.Name] = a.Value;
            string hintPath = Path.GetDirectoryName(fileName);
            var identity = root.SelectSingleNode("Manifest/Identity") as XmlElement;
            addIn.Name = identity != null && identity.HasAttribute("name")
                ? identity.GetAttribute("name")
                : Path.GetFileNameWithoutExtension(fileName);
            foreach (XmlElement import in root.SelectNodes("Runtime/Import"))
            {
                var runtime = new Runtime(import.GetAttribute("assembly"), hintPath);
                foreach (XmlElement doozer in import.SelectNodes("Doozer"))
                    runtime.DefinedDoozers[doozer.GetAttribute("name")] = doozer.GetAttribute("class");
                addIn.Runtimes.Add(runtime);
            }
            foreach (XmlElement path in root.SelectNodes("Path"))
            {
                string name = path.GetAttribute("name").TrimStart('/');
                ExtensionPath ext;
                if (!addIn.Paths.TryGetValue(name, out ext))
                {
                    ext = new ExtensionPath(name, addIn);
                    addIn.Paths.Add(name, ext);
                }
                foreach (XmlNode child in path.ChildNodes)
                {
                    var e = child as XmlElement;
                    if (e == null)
                        continue;
                    var props = new Properties();
                    foreach (XmlAttribute a in e.Attributes)
                        props[a.Name] = a.Value;
                    ext.Codons.Add(new Codon(addIn, e.Name, props));
                }
            }
            return addIn;
        }

        public override string ToString()
        {
            return "[AddIn: " + Name + "]";
        }
    }

    public class AddInLoadException : Exception
    {
        public AddInLoadException(string message) : base(message) { }
    }
}
