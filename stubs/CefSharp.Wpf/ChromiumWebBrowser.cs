// Stand-in for CefSharp.Wpf: a plain WPF control that holds the address it is given and runs no page; and
// CefSharp.Core's CefSettings.
using System;
using System.Windows.Controls;

namespace CefSharp
{
    public class CefSettings : CefSettingsBase { }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        class HostBrowser : IBrowser
        {
            public bool IsDisposed { get { return false; } }
            public bool IsPopup { get { return false; } }
            public IBrowserHost GetHost() { return new Host(); }
        }

        class Host : IBrowserHost
        {
            public void SendKeyEvent(int message, int wParam, int lParam) { }
        }

        readonly HostBrowser host = new HostBrowser();

        public string Address { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IBrowser GetBrowser() { return host; }

        /// <summary>No page runs, so there is no script to bind the object to.</summary>
        public void RegisterJsObject(string name, object objectToBind, object options = null) { }
    }
}
