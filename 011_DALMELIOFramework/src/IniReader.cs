using System.IO;
using System.Runtime.CompilerServices;

namespace DALMELIO.Framework
{
    public class IniReader
    {
        private string file = "";

        public IniReader([CallerFilePath] string caller = "")
        {
            // CallerFilePath is the compile-time source path; only its file name is kept, e.g.
            // C:\src\Form1.cs becomes Form1.ini in the application's base directory.
            file = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(Path.GetFileName(caller), "ini"));
        }
    }
}
