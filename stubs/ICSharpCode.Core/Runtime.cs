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
        readonly string name;
        readonly string hintPath;
        Assembly loadedAssembly;

        /// <summary>assembly: the assembly attribute, a file name beside the .addin.</summary>
        public Runtime(string assembly, string hintPath)
        {
            name = assembly;
            this.hintPath = hintPath;
        }

        Assembly Load()
        {
            string shortName = Path.GetFileNameWithoutExtension(name);
            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, shortName, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
                return loaded;
            string file = Path.Combine(hintPath, name);
            if (File.Exists(file))
                return Assembly.LoadFrom(file);
            return Assembly.Load(shortName);
        }

        public object CreateInstance(string className)
        {
            if (loadedAssembly == null)
                loadedAssembly = Load();
            var type = loadedAssembly.GetType(className);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
