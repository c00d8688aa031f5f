/*
 * Holds the path of system.ini in the executable folder.
 */
using System.IO;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 窗口大小
        public static readonly string SYSTEM_INI = Path.Combine(ExesRoot, "system.ini");
        #endregion
    }
}
