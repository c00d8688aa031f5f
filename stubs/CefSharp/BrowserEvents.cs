// Stand-in for CefSharp: the browser event arguments and the WinForms UI-thread helper (CefSharp.WinForms.Internals).
// Nothing renders, so the stand-in browsers never raise these events themselves.
using System;
using System.Windows.Forms;

namespace CefSharp
{
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; private set; }
    }

    public class ConsoleMessageEventArgs : EventArgs { }

    public class StatusMessageEventArgs : EventArgs { }

    public class TitleChangedEventArgs : EventArgs
    {
        public string Title { get; private set; }
    }

    public class AddressChangedEventArgs : EventArgs { }
}

namespace CefSharp.WinForms.Internals
{
    public static class ControlExtensions
    {
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired) control.BeginInvoke(action);
            else action();
        }
    }
}
