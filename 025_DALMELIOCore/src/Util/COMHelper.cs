/*
 * Checks whether a COM class is registered as an in-process server: its CLSID key under
 * HKEY_CLASSES_ROOT must have an InprocServer32 subkey whose default value names a file that
 * exists.
 */
using System;
using System.IO;
using Microsoft.Win32;
using ICSharpCode.Core;


namespace DALMELIO.Core.Util
{
    public static class COMHelper
    {
        /// <summary>
        /// 判断一个COM组件是否注册过
        /// </summary>
        /// <param name="clsid">组件标识符</param>
        public static bool IsRegistered(string clsid)
        {
            bool flag = false;
            // The doubled braces are literal, so clsid is given without braces: "X" becomes
            // CLSID\{X}.
            string key = string.Format("CLSID\\{{{0}}}", clsid);
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(key);
            if (registryKey != null)
            {
                registryKey = registryKey.OpenSubKey("InprocServer32");
                if (registryKey != null && File.Exists(registryKey.GetValue("").ToSafeString()))
                {
                    flag = true;
                }
            }
            return flag;
        }
    }
}
