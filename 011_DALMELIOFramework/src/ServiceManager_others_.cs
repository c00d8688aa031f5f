/*
 * Reports the framework assembly's version and builds file-dialog extension filter strings.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        public static string Version
        {
            get
            {
                // This is the version of the assembly containing this code, not the executable
                // folder name used in AppVers.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public static void JoinExts(ref string exts, string ext)
        {
            // Appends "*<ext>;" only when it is not already present; for example exts "*.xml;"
            // with ext ".json" becomes "*.xml;*.json;". exts must not be null.
            if (!string.IsNullOrEmpty(ext) && !exts.Contains(string.Format("*{0};", ext))) exts += string.Format("*{0};", ext);
        }
    }
}
