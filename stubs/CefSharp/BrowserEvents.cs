// Stand-in for CefSharp: the browser event arguments and the WinForms UI-thread helper (CefSharp.WinForms.Internals).
// Nothing renders, so the stand-in browsers never raise these events themselves.
using System;
using System.Windows.Forms;

namespace CefSharp
{
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser; CanGoBack = canGoBack; CanGoForward = canGoForward; IsLoading = isLoading;
        }
        public IBrowser Browser { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
        public bool IsLoading { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, string source, int line) { Message = message; Source = source; Line = line; }
        public string Message { get; }
        public string Source { get; }
        public int Line { get; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(IWebBrowser browser, string value) { Browser = browser; Value = value; }
        public IWebBrowser Browser { get; }
        public string Value { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title) { Title = title; }
        public string Title { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address) { Browser = browser; Address = address; }
        public IBrowser Browser { get; }
        public string Address { get; }
    }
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
