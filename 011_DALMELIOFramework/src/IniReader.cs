using System.IO;
using System.Runtime.CompilerServices;

namespace DALMELIO.Framework
{
    public class IniReader
    {
        private string file = "";

        public IniReader([CallerFilePath] string caller = "")
        {
            // CallerFilePath is the compile-time source path, e.g. C:\src\Form1.cs becomes
            // C:\src\Form1.ini.
            file = Path.ChangeExtension(caller, "ini");
        }
    }
}
