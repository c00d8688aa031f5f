using System;
using System.Runtime.InteropServices;

namespace DALMELIO.Core.WinAPI
{
    /// <summary>user32.dll calls (Windows only).</summary>
    public static class User32
    {
        /// <summary>Brings the window to the front, restoring it when minimised.</summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
