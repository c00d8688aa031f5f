/*
 * Controls browser lifetime events for CefSharp. Popups inside the embedded browser are
 * suppressed: OnBeforePopup returns true on every path, and http or https targets are handed to
 * the system's default browser while all other targets are dropped. DoClose lets CEF close
 * disposed or popup browsers by default and reports the close as handled for all others.
 */
using System;
using System.Diagnostics;
using CefSharp;
using CefSharp.WinForms;

namespace DALMELIO.Framework
{
    public class LifeSpanHandler : ILifeSpanHandler
    {
        bool ILifeSpanHandler.OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            try
            {
                // Returning true cancels the popup, and this method returns true on every path, so
                // no CEF popup window is ever created.
                if (string.IsNullOrEmpty(targetUrl)) return true;
                ServiceManager.LogDebug(string.Format("WEB跳转链接：{0}", targetUrl));
                //不是http的地址
                if (!(targetUrl.ToLower().StartsWith("http://") || targetUrl.ToLower().StartsWith("https://")))
                    return true;
                //用系统默认浏览器打开
                Process.Start(targetUrl);
                // Process.Start with a URL passes it to the shell's default handler for that
                // scheme.
                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
                return true;
            }
        }

        void ILifeSpanHandler.OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        bool ILifeSpanHandler.DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            try
            {
                // Returning false lets CEF continue its default close. Returning true, used for
                // normal browsers and on errors, tells CEF the close is handled here.
                if (browser.IsDisposed || browser.IsPopup)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
                return true;
            }
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
