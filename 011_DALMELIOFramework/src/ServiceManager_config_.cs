using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
    }
}
