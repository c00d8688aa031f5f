// Stand-in for CefSharp.WinForms: a plain WinForms control that runs no page; loading an address reports it loaded.
using System;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class CefSettings : CefSettingsBase { }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ChromiumWebBrowser(string address) { }

        public bool CanExecuteJavascriptInMainFrame { get { return false; } }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        /// <summary>No page runs, so there is no script to bind the object to.</summary>
        public void RegisterJsObject(string name, object objectToBind, object options = null) { }

        public void Load(string url)
        {
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
        }

        public void LoadHtml(string html, bool base64Encode = false)
        {
            Load("data:text/html," + Uri.EscapeDataString(html ?? ""));
        }
    }
}
