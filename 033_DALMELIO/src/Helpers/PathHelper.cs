/*
 * Finds the folder and file name of the executing assembly by cutting its CodeBase URI string at
 * the last slash.
 */
using System.Reflection;

namespace DALMELIO.Helpers
{
    public class PathHelper
    {
        public static string GetBinaryPath()
        {
            var codebase = Assembly.GetExecutingAssembly().CodeBase;
            var fileName = "file:///";
            var start = fileName.Length;//截取开始位置
            var end = codebase.LastIndexOf('/');//截取末尾位置
            return codebase.Substring(start, end - start);
        }

        public static string GetBinaryName()
        {
            var codebase = Assembly.GetExecutingAssembly().CodeBase;
            var start = codebase.LastIndexOf('/') + 1; //截取开始位置
            var end = codebase.Length;//截取末尾位置
            return codebase.Substring(start, end - start).Replace(".dll", "");
        }
    }
}
