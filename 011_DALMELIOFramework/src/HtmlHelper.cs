/*
 * Static helpers for the embedded CefSharp pages: one-time engine setup, running script, writing
 * the page model to data/data.json next to an HTML file, and converting HTML to PDF with an
 * external wkhtmltopdf process. SaveHtmlToPDF ties the last two together. It writes data.json in
 * "preview" mode, runs the converter, and in a finally block rewrites data.json in "edit" mode.
 * CreateJsonData changes the model's mode only for the length of the write and puts the old value
 * back afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    public static class HtmlHelper
    {
        /// <summary>
        /// 初始化Html
        /// </summary>
        public static void InitBrowser()
        {
            // Cef.Initialize may run only once per process, so this guard turns every later call
            // into a no-op.
            if (!Cef.IsInitialized)
            {
                var settings = new CefSettings();
                //强制内核层到子进程路径,位数适配当前进程
                settings.BrowserSubprocessPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", "CefSharp.BrowserSubprocess.exe");
                //允许本地文件访问
                settings.CefCommandLineArgs.Add("allow-file-access-from-files", "1");
                // The browser cache goes into the application base directory.
                settings.CachePath = AppDomain.CurrentDomain.BaseDirectory;
                // This is set together with initialization so that browsers created afterwards
                // accept legacy JavaScript object binding.
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;//启用js绑定
                Cef.Initialize(settings);
            }
        }

        /// <summary>
        /// 执行脚本
        /// </summary>
        public static void ExecuteJavaScript(ChromiumWebBrowser browser, string js)
        {
            // If the main frame cannot run script yet, the script is dropped silently.
            // ExecuteScriptAsync does not return a result.
            if (browser.CanExecuteJavascriptInMainFrame)
                browser.ExecuteScriptAsync(js);
        }

        /// <summary>
        /// 生成对应json扩展属性
        /// </summary>
        public static void CreateJsonData(string htmlfile, HtmlPageModel pagemodel, string view)
        {
            //扩展属性
            var mode = pagemodel.mode;
            try
            {
                // Example: C:\pages\a.html gives C:\pages\data, and the file is written as
                // C:\pages\data\data.json.
                var dir = Path.Combine(Path.GetDirectoryName(htmlfile), "data");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                //生成时按指定视图设置，完成后还原
                pagemodel.mode = view;
                // An existing data.json is overwritten. The model, including its temporary mode,
                // is serialized with Json.NET.
                File.WriteAllText(Path.Combine(dir, "data.json"), JsonConvert.SerializeObject(pagemodel));
            }
            finally
            {
                // The finally block restores the caller's mode even if creating the directory or
                // writing the file throws.
                pagemodel.mode = mode;
            }
        }

        /// <summary>
        /// html转pdf
        /// </summary>
        public static void SaveHtmlToPDF(string html, HtmlPageModel pagemodel, string destpdf)
        {
            // The finally block writes the edit-mode data back even when conversion throws, so
            // data.json always ends in edit mode.
            try
            {
                //生成预览
                CreateJsonData(html, pagemodel, "preview");
                //生成pdf
                ChangeHtml2PDF(html, destpdf);
            }
            finally
            {
                //还原为编辑
                CreateJsonData(html, pagemodel, "edit");
            }
        }

        private static void ChangeHtml2PDF(string sorceHtmlPath, string ToPDFPath)
        {
            //本地页面要加file协议
            string Url = "file:///";
            Url = Path.Combine(Url, sorceHtmlPath);
            // Both paths are quoted so that spaces survive. The options ask for a five-level
            // outline, print-media CSS and no smart shrinking.
            string Args = string.Format("--outline-depth 5  --print-media-type --disable-smart-shrinking \"{0}\" \"{1}\"", Url, ToPDFPath);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            var file = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Document\Html\Browser\HtmlToPDF", Environment.Is64BitProcess ? "x86" : "x86", "wkhtmltopdf.exe");
            processStartInfo.FileName = file;
            processStartInfo.Arguments = Args;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Process.Start can return null. Otherwise the caller blocks until the converter
            // exits, and the exit code is not read.
            Process process = Process.Start(processStartInfo);
            if (process != null)
            {
                process.WaitForExit();
            }
        }
    }
}
