// Replacement for ICSharpCode.Core: the add-in tree. Load reads .addin files; BuildItems builds the items of a path
// through the doozer registered in Doozers under each codon's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ICSharpCode.Core
{
    public static class AddInTree
    {
        static readonly List<AddIn> addIns = new List<AddIn>();
        static readonly Dictionary<string, IDoozer> doozers = new Dictionary<string, IDoozer>();
        static readonly object lockObj = new object();

        static AddInTree()
        {
            doozers.Add("Class", new ClassDoozer());
        }

        public static Dictionary<string, IDoozer> Doozers
        {
            get { return doozers; }
        }

        /// <summary>Reads the given .addin files and adds them to the tree; a file already loaded, or one that cannot be read, is skipped.</summary>
        public static void Load(IEnumerable<string> addInFiles)
        {
            foreach (var file in addInFiles)
            {
                var full = Path.GetFullPath(file);
                lock (lockObj)
                {
                    if (addIns.Any(a => string.Equals(a.FileName, full, StringComparison.OrdinalIgnoreCase)))
                        continue;
                }
                AddIn addIn;
                try
                {
                    addIn = AddIn.Load(full);
                }
                catch (Exception ex)
                {
                    // As in SharpDevelop, a file that cannot be read does not stop the other add-ins.
                    System.Diagnostics.Trace.WriteLine("Cannot load add-in " + full + ": " + ex.Message);
                    continue;
                }
                lock (lockObj)
                    addIns.Add(addIn);
            }
        }

        /// <summary>Removes the add-ins read from these files.</summary>
        public static void Unload(IEnumerable<string> addInFiles)
        {
            var set = new HashSet<string>(addInFiles.Select(Path.GetFullPath), StringComparer.OrdinalIgnoreCase);
            lock (lockObj)
                addIns.RemoveAll(a => set.Contains(a.FileName));
        }

        /// <summary>
        /// Builds the items of every codon under the path, in add-in load order. An item not of type T is skipped.
        /// A path no add-in holds gives an empty list, or TreePathNotFoundException when throwOnNotFound is set.
        /// </summary>
        public static List<T> BuildItems<T>(string path, object caller, bool throwOnNotFound)
        {
            path = path.TrimStart('/');
            List<List<Codon>> parts;
            lock (lockObj)
                parts = addIns.Where(a => a.Paths.ContainsKey(path)).Select(a => a.Paths[path]).ToList();
            if (parts.Count == 0 && throwOnNotFound)
                throw new TreePathNotFoundException(path);
            var result = new List<T>();
            foreach (var part in parts)
            {
                foreach (var codon in part)
                {
                    var item = BuildItem(codon, caller);
                    if (item is T)
                        result.Add((T)item);
                }
            }
            return result;
        }

        static object BuildItem(Codon codon, object caller)
        {
            IDoozer doozer;
            lock (lockObj)
                doozers.TryGetValue(codon.Name, out doozer);
            if (doozer == null)
                throw new CoreException("Doozer " + codon.Name + " not found: " + codon);
            return doozer.BuildItem(caller, codon, new ArrayList());
        }
    }

    public class CoreException : Exception
    {
        public CoreException(string message) : base(message) { }
    }

    public class TreePathNotFoundException : CoreException
    {
        public TreePathNotFoundException(string path) : base("Treepath not found: " + path) { }
    }
}
