/*
 * Reads and writes settings in Windows INI files through the kernel32 profile-string functions,
 * always under one fixed section. The string Get overloads fall back to the default on exceptions,
 * the int and bool overloads convert the string result, and IniReader derives an INI path from the
 * caller's source file name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;


namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public static class IniHelper
    {
        private static string section = "system";
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filepath);

        public static string Get(string file, string item, string def)
        {
            try
            {
                StringBuilder temp = new StringBuilder(255);
                // The default is passed to Windows, so a missing key gives def; longer values are
                // cut to fit the 255-character buffer.
                GetPrivateProfileString(section, item, def, temp, 255, file);
                return temp.ToString();
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static string Get(string file, string item, string def, bool create)
        {
            try
            {
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(section, item, def, temp, 255, file);
                // A result equal to def is written back, so a missing key is created with its
                // default; a stored value equal to def is rewritten unchanged.
                if (create && def == temp.ToString())
                    Set(file, item, def);
                return temp.ToString();
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static int Get(string file, string item, int def)
        {
            try
            {
                // The default goes in as text, so a missing key converts back to def; a stored
                // "abc" throws FormatException and also yields def.
                return Convert.ToInt32(Get(file, item, def.ToString()));
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static bool Get(string file, string item, bool def)
        {
            try
            {
                // Convert.ToBoolean accepts True or False in any case, matching bool.ToString(); a
                // stored "1" throws and falls back to def.
                return Convert.ToBoolean(Get(file, item, def.ToString()));
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static void Set(string file, string name, object value)
        {
            try
            {
                WritePrivateProfileString(section, name, value.ToString(), file);
            }
            catch (Exception)
            {
            }
        }
    }

    public class IniReader
    {
        private string file = "";
        public IniReader([CallerFilePath] string caller = "")
        {
            // CallerFilePath is the caller's source path at compile time; only its file name is kept,
            // so C:\src\Form1.cs becomes Form1.ini in the application's base directory.
            this.file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(Path.GetFileName(caller), "ini"));
        }
    }
}
