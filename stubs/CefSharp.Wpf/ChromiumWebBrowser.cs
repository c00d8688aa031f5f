// Stand-in for CefSharp.Wpf: a plain WPF control that records the address and the JavaScript objects it is given and
// runs no page; and CefSharp.Core's CefSettings.
using System;
using System.Collections.Generic;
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
            public bool IsDisposed { get; set; }
            public bool IsPopup { get { return false; } }
            public void Dispose() { IsDisposed = true; }
            public IBrowserHost GetHost() { return new Host(); }
        }

        class Host : IBrowserHost
        {
            public void SendKeyEvent(int message, int wParam, int lParam) { }
        }

        readonly HostBrowser host = new HostBrowser();
        readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public string Address { get; set; }
        public bool CanExecuteJavascriptInMainFrame { get { return false; } }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IDictionary<string, object> JavascriptObjects { get { return jsObjects; } }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IBrowser GetBrowser() { return host; }

        public void RegisterJsObject(string name, object objectToBind, object options = null)
        {
            jsObjects[name] = objectToBind;
        }

        public void Load(string url)
        {
            Address = url;
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }
}
