using System;
using System.Runtime.InteropServices;

namespace DALMELIO.Framework
{
    /// <summary>
    /// user32 calls for hosting and sizing the windows of other programs.
    /// </summary>
    public static class NativeMethods
    {
        public enum WinMSG : uint
        {
            WM_CLOSE = 0x0010,
            WM_COPYDATA = 0x004A,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Looks for the child window every 100 ms until it appears or timeout seconds have passed (IntPtr.Zero then).
        /// </summary>
        public static IntPtr FindWindowWithTimeOut(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow, int timeout)
        {
            var end = DateTime.Now.AddSeconds(timeout);
            while (true)
            {
                var hwnd = FindWindowEx(hwndParent, hwndChildAfter, lpszClass, lpszWindow);
                if (hwnd != IntPtr.Zero || DateTime.Now > end) return hwnd;
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
