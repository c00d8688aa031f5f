using System;
using System.IO;

namespace DALMELIO.Core.Tests
{
    /// <summary>A fresh folder under the temp path, deleted on Dispose.</summary>
    sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            // A GUID in the name keeps parallel tests and repeated runs from sharing a folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name, string text)
        {
            var p = System.IO.Path.Combine(Path, name);
            // Parent folders are created, so a name may hold a subpath.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, text);
            return p;
        }

        public void Dispose()
        {
            // Only IOException is swallowed, for example a file still open, so cleanup does not
            // fail a test that passed.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
