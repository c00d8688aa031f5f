// Stand-in for CefSharp (Chromium Embedded Framework for .NET): settings, start-up and the handler interfaces the
// project implements. It renders nothing; see ChromiumWebBrowser.cs for the browser control.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            if (IsInitialized) return false;
            IsInitialized = true;
            return true;
        }

        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, object browserProcessHandler)
        {
            return Initialize(settings);
        }

        public static void Shutdown() { IsInitialized = false; }
    }

    public abstract class CefSettingsBase
    {
        public string BrowserSubprocessPath { get; set; }
        public string CachePath { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
        public static bool WcfEnabled { get; set; }
    }

    public enum WindowOpenDisposition { Unknown, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow, SaveToDisk, OffTheRecord, IgnoreAction }

    public enum CefPdfPrintMarginType { Default, None, Minimum, Custom }

    public class PdfPrintSettings
    {
        public CefPdfPrintMarginType MarginType { get; set; }
        public double MarginTop { get; set; }
        public double MarginBottom { get; set; }
        public double MarginLeft { get; set; }
        public double MarginRight { get; set; }
        public bool HeaderFooterEnabled { get; set; }
        public bool Landscape { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        bool CanExecuteJavascriptInMainFrame { get; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        void Load(string url);
    }

    public interface IBrowser : IDisposable
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendKeyEvent(int message, int wParam, int lParam);
    }

    public interface IFrame { string Url { get; } }
    public interface IPopupFeatures { }
    public interface IWindowInfo { }
    public interface IBrowserSettings { }
    public interface IContextMenuParams { }

    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        bool DoClose(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser; Frame = frame; HttpStatusCode = httpStatusCode; Url = frame?.Url;
        }
        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public int HttpStatusCode { get; }
        public string Url { get; }
    }

    public static class WebBrowserExtensions
    {
        /// <summary>Stand-in: there is no script engine, so the script is only recorded.</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            var b = browser as CefSharp.WinForms.ChromiumWebBrowser;
            if (b != null) b.ExecutedScripts.Add(script);
        }

        /// <summary>Stand-in: no renderer, so no PDF is printed and the task answers false.</summary>
        public static Task<bool> PrintToPdfAsync(this IWebBrowser browser, string path, PdfPrintSettings settings = null)
        {
            return Task.FromResult(false);
        }
    }
}
