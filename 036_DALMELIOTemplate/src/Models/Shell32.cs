using System;
using System.Runtime.InteropServices;

namespace DALMELIO.Template.Models
{
    /// <summary>
    /// shell32 ShellExecute（打印时用默认程序打开生成的PDF）。Windows only.
    /// </summary>
    public static class Shell32
    {
        public enum ShowWindowCommands
        {
            SwShow = 5
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowWindowCommands nShowCmd);
    }
}
