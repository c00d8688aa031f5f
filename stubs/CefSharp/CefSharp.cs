// Stand-in for CefSharp (Chromium Embedded Framework for .NET): settings, start-up and the handler interfaces the
// project implements. It renders nothing; see ChromiumWebBrowser.cs for the browser control.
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

    public enum WindowOpenDisposition { }

    public enum CefPdfPrintMarginType { Custom }

    public class PdfPrintSettings
    {
        public CefPdfPrintMarginType MarginType { get; set; }
        public double MarginTop { get; set; }
        public double MarginBottom { get; set; }
        public double MarginLeft { get; set; }
        public double MarginRight { get; set; }
        public bool HeaderFooterEnabled { get; set; }
    }

    public interface IWebBrowser { }

    public interface IBrowser
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendKeyEvent(int message, int wParam, int lParam);
    }

    public interface IFrame { }
    public interface IPopupFeatures { }
    public interface IWindowInfo { }
    public interface IBrowserSettings { }
    public interface IContextMenuParams { }

    public interface IMenuModel
    {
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

    public class FrameLoadEndEventArgs : System.EventArgs
    {
        internal FrameLoadEndEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    public static class WebBrowserExtensions
    {
        /// <summary>Stand-in: there is no script engine (CanExecuteJavascriptInMainFrame is false).</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script) { }

        /// <summary>Stand-in: no renderer, so no PDF is printed and the task answers false.</summary>
        public static Task<bool> PrintToPdfAsync(this IWebBrowser browser, string path, PdfPrintSettings settings)
        {
            return Task.FromResult(false);
        }
    }
}
