using System;
using System.Runtime.InteropServices;

namespace DALMELIO.SumatraPDF.Controls
{
    /// <summary>
    /// The Win32 calls SumatraPDFViewer makes: find and size the viewer's window, send it WM_CLOSE
    /// and WM_COPYDATA DDE commands, start SumatraPDF.exe.
    /// </summary>
    internal static class NativeMethods
    {
        public enum ShowWindowCommands
        {
            /// <summary>
            /// SW_SHOW is the only show command listed.
            /// </summary>
            SW_SHOW = 5,
        }

        /// <summary>
        /// The layout matches Win32 COPYDATASTRUCT. cbData counts bytes of lpData, two per UTF-16
        /// character, including the terminator when it is sent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// SendMessage waits until the target window has handled the message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// This overload passes the struct by pointer. The marshalled string lives only for the
        /// duration of the call.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint SendMessage(IntPtr hWnd, uint msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, [MarshalAs(UnmanagedType.Bool)] bool repaint);

        /// <summary>
        /// A return value above 32 means the program was started.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowWindowCommands nShowCmd);
    }
}
