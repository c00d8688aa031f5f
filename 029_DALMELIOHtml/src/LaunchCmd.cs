/*
 * Starts CefSharp with a browser subprocess that matches the process bitness, taken from the
 * add-in folder, and lets local files read other local files. It then registers HtmlHandleProvider
 * for HTML3 documents.
 */
using CefSharp;
using DALMELIO.Core.Util;
using System;
using System.IO;
using System.Linq;

namespace DALMELIO.Html
{
    /// <summary>
    /// 启动事件
    /// </summary>
    public class LaunchCmd : DALMELIO.Core.Command.CommonCommand
    {
        public override void Run()
        {
            CefSharp.CefSettings settings = new CefSettings();
            settings.BrowserSubprocessPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"addins\DALMELIO.Html", System.Environment.Is64BitProcess ? "x64" : "x86", "CefSharp.BrowserSubprocess.exe");

            settings.CefCommandLineArgs.Add("allow-file-access-from-files", "1");
            // Must run before any browser control is created; CloseCmd's Cef.Shutdown ends this
            // runtime.
            Cef.Initialize(settings, true, null);

            DocumentHelper.AddProvider(DALMELIO.Core.Documents.DocType.HTML3, new HtmlHandleProvider());
        }
    }
}
