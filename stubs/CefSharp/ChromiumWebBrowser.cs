// Stand-in for CefSharp.WinForms: a plain WinForms control that records what it is asked to load and runs no page.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class CefSettings : CefSettingsBase { }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        class LoadedFrame : IFrame { public string Url { get; set; } }
        class HostBrowser : IBrowser
        {
            public bool IsDisposed { get; set; }
            public bool IsPopup { get { return false; } }
            public void Dispose() { IsDisposed = true; }
            public IBrowserHost GetHost() { return null; }
        }

        readonly HostBrowser host = new HostBrowser();
        readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
        public bool CanExecuteJavascriptInMainFrame { get { return false; } }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public List<string> ExecutedScripts { get; } = new List<string>();
        public IDictionary<string, object> JavascriptObjects { get { return jsObjects; } }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        public void RegisterJsObject(string name, object objectToBind, object options = null)
        {
            jsObjects[name] = objectToBind;
        }

        public void Load(string url)
        {
            Address = url;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(host, new LoadedFrame { Url = url }, 200));
        }

        public void LoadHtml(string html, bool base64Encode = false)
        {
            Load("data:text/html," + Uri.EscapeDataString(html ?? ""));
        }

        protected override void Dispose(bool disposing)
        {
            host.Dispose();
            base.Dispose(disposing);
        }
    }
}
