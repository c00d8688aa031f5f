/*
 * Reads and writes keys of an INI file through the Windows profile string functions, always under
 * the "system" section. The typed Get overloads call the string Get, passing their default as
 * text, and then parse the answer. Any failure is logged and the default is returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DALMELIO.Framework
{
    public static class IniHelper
    {
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern long GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal,
            int size, string filepath);

        /// <summary>
        /// 系统配置节点
        /// </summary>
        private static string section = "system";
        public static string Get(string file, string item, string def)
        {
            try
            {
                // The buffer holds 255 characters, and a longer value comes back cut to fit.
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(section, item, def, temp, 255, file);
                return temp.ToString();
            }
            catch(Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                return def;
            }
        }
        public static int Get(string file, string item, int def)
        {
            try
            {
                // Example: a stored "abc" makes ToInt32 throw, so the error is logged and def is
                // returned. A missing key yields def's own text, which parses back to def.
                return Convert.ToInt32(Get(file, item, def.ToString()));
            }
            catch(Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                return def;
            }
        }
        public static bool Get(string file, string item, bool def)
        {
            try
            {
                // ToBoolean accepts only "True" or "False", in any case, so a value such as "1" or
                // "yes" falls back to def after logging.
                return Convert.ToBoolean(Get(file, item, def.ToString()));
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                return def;
            }
        }
        public static void Set(string file, string name, object value)
        {
            try
            {
                // A null value fails on ToString and is only logged, so nothing is written.
                WritePrivateProfileString(section, name, value.ToString(), file);
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
