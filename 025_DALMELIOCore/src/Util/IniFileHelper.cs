using System;
using System.IO;
using System.Text;

namespace DALMELIO.Core.Util
{
    /// <summary>Reads values from an INI file ([Section] then key=value lines).</summary>
    public static class IniFileHelper
    {
        /// <summary>
        /// The value of key in section (names compared without case); empty when the file, section
        /// or key is missing. Text after the first '=' is the value, trimmed.
        /// </summary>
        public static string ContentValue(string section, string key, string iniFile)
        {
            if (!File.Exists(iniFile))
                return string.Empty;
            bool inSection = false;
            foreach (var raw in File.ReadAllLines(iniFile, Encoding.Default))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return string.Empty;
        }
    }
}
