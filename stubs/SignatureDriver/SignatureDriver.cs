// Stand-in for the e-seal signing driver: 027 registers its signing viewer only when the driver's COM class
// {39E08D82-C8AC-4934-BE07-F6E816FD47A1} is registered with an existing InprocServer32 file. The class below carries
// that id; `SignatureDriver --register` writes the registration (HKEY_CLASSES_ROOT\CLSID\{id}\InprocServer32 = this
// file; under Mono the registry is kept in files), `--unregister` removes it. On Windows `regasm /codebase` does the same.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DALMELIO.Stubs.SignatureDriver
{
    [ComVisible(true)]
    [Guid(ClassId)]
    [ProgId("SignatureDriver.Seal")]
    public class Seal
    {
        public const string ClassId = "39E08D82-C8AC-4934-BE07-F6E816FD47A1";
    }

    public static class Program
    {
        const string Key = "CLSID\\{" + Seal.ClassId + "}";

        public static int Main(string[] args)
        {
            var command = args.Length > 0 ? args[0] : string.Empty;
            if (command == "--register")
            {
                using (var clsid = Registry.ClassesRoot.CreateSubKey(Key))
                using (var server = clsid.CreateSubKey("InprocServer32"))
                {
                    clsid.SetValue("", "SignatureDriver.Seal");
                    server.SetValue("", Assembly.GetExecutingAssembly().Location);
                    server.SetValue("Class", typeof(Seal).FullName);
                    server.SetValue("Assembly", Assembly.GetExecutingAssembly().FullName);
                }
                Console.WriteLine("registered {" + Seal.ClassId + "}");
                return 0;
            }
            if (command == "--unregister")
            {
                Registry.ClassesRoot.DeleteSubKeyTree(Key, false);
                Console.WriteLine("unregistered {" + Seal.ClassId + "}");
                return 0;
            }
            Console.WriteLine("usage: SignatureDriver --register | --unregister");
            return 1;
        }
    }
}
