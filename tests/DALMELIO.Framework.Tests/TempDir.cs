using System;
using System.IO;

namespace DALMELIO.Framework.Tests
{
    sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fwtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// Without text, only the folders are made and the path is returned, for files the code
        /// under test writes.
        /// </summary>
        public string File(string name, string text = null)
        {
            var file = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            if (text != null) System.IO.File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // Every exception is swallowed, so cleanup never fails a test.
            try { Directory.Delete(Path, true); } catch { }
        }
    }
}
