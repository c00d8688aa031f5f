// Stand-in for the SHDocVw COM interop (Microsoft Internet Controls): the ShellWindows collection and the
// InternetExplorer window members the project reads. The real objects come from the Windows shell through COM.
using System.Collections;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComImport, Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ShellWindows : IEnumerable { }

    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InternetExplorer
    {
        string FullName { get; }
        string LocationURL { get; }
        void Quit();
    }
}
