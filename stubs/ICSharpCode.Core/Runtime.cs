// Replacement for ICSharpCode.Core: an <Import assembly="..."> of an add-in, loaded on first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ICSharpCode.Core
{
    public class Runtime
    {
        readonly string hintPath;
        Assembly loadedAssembly;

        public Runtime(string assembly, string hintPath)
        {
            Assembly = assembly;
            this.hintPath = hintPath;
            DefinedDoozers = new Dictionary<string, string>();
        }

        /// <summary>The assembly attribute: a file name beside the .addin, or ":Name" for an assembly by name.</summary>
        public string Assembly { get; private set; }

        /// <summary>Doozer name to class name, from &lt;Doozer name class/&gt; in this import.</summary>
        public Dictionary<string, string> DefinedDoozers { get; private set; }

        public Assembly LoadedAssembly
        {
            get
            {
                if (loadedAssembly == null)
                    loadedAssembly = Load();
                return loadedAssembly;
            }
        }

        Assembly Load()
        {
            string name = Assembly;
            if (name.StartsWith(":"))
                return System.Reflection.Assembly.Load(name.Substring(1));
            string shortName = Path.GetFileNameWithoutExtension(name);
            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, shortName, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
                return loaded;
            string file = Path.Combine(hintPath, name);
            if (File.Exists(file))
                return System.Reflection.Assembly.LoadFrom(file);
            return System.Reflection.Assembly.Load(shortName);
        }

        public object CreateInstance(string className)
        {
            var asm = LoadedAssembly;
            var type = asm.GetType(className);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
