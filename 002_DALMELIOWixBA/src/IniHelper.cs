using System;
using System.IO;

namespace DALMELIO.WixBA
{
    /// <summary>
    /// Reads the bootstrapper's settings: key=value lines of the [system] section of setting.ini
    /// beside this assembly (the suite's settings file name and section). A missing file or key
    /// gives "".
    /// </summary>
    public static class IniHelper
    {
        private static string section = "system";

        public static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(IniHelper).Assembly.Location), "setting.ini"); }
        }

        public static string Get(string item)
        {
            if (!System.IO.File.Exists(FilePath))
                return "";
            string current = null;
            foreach (string raw in System.IO.File.ReadAllLines(FilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), item, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return "";
        }
    }
}
