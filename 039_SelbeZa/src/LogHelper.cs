using System;
using System.IO;

namespace SelbeZa
{
    /// <summary>
    /// Appends time-stamped lines to SelbeZa.log beside the program.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object sync = new object();

        static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelbeZa.log");

        public static void writeLog(string message)
        {
            try
            {
                lock (sync)
                {
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
