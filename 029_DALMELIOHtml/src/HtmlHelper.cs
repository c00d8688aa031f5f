/*
 * Runs JavaScript in CefSharp browsers and turns HTML files into PDFs by running an external
 * wkhtmltopdf process. HtmlHelper works with the WinForms browser and HtmlHelper2 with the WPF
 * browser, and both carry the same PDF conversion. Before converting, ModifyHtmlMode sets the
 * "mode" field of a data/data.json file, looked up one folder above the HTML file's folder and
 * then inside it, to "preview". The converter then runs to completion, and a finally block sets
 * the mode back to "edit" whether or not conversion succeeded. ConvertJsonString re-indents the
 * JSON before it is written back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using CefSharp.Wpf;
using System.Diagnostics;
using CefSharp;
using CefSharp.WinForms;
using System.Windows.Forms;
using System.Media;

namespace DALMELIO.Html
{
    public static class HtmlHelper
    {
        /// <summary>
        /// The script is queued asynchronously, so true means only that no exception was thrown
        /// while queuing, not that the script ran. If the main frame cannot run JavaScript yet,
        /// nothing is sent and true is still returned.
        /// </summary>
        public static bool ExecuteJavaScript(string jsString, CefSharp.WinForms.ChromiumWebBrowser Browser)
        {
            bool result = false;
            try
            {
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    Browser.ExecuteScriptAsync(jsString);
                }
                result = true;
            }
            catch (System.Exception ex)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Behaves exactly like ExecuteJavaScript.
        /// </summary>
        public static bool ExecuteJavaScriptforReload(string jsString, CefSharp.WinForms.ChromiumWebBrowser Browser)
        {
            bool result = false;
            try
            {
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    Browser.ExecuteScriptAsync(jsString);
                }
                result = true;
            }
            catch (System.Exception ex)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Parses the text and writes it out again with four-space indentation; empty input or the
        /// JSON literal null parses to null, and then the original string is returned unchanged.
        /// </summary>
        private static string ConvertJsonString(string str)
        {
            JsonSerializer serializer = new JsonSerializer();
            JsonTextReader jtr = new JsonTextReader(new StringReader(str));
            object obj = serializer.Deserialize(jtr);
            if (obj != null)
            {
                StringWriter stringWriter = new StringWriter();
                JsonTextWriter jsonWriter = new JsonTextWriter(stringWriter)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 4,
                    IndentChar = ' '
                };
                serializer.Serialize(jsonWriter, obj);
                return stringWriter.ToString();
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// A null or empty path leaves every file untouched.
        /// </summary>
        public static void ModifyHtmlMode(string filePath, string modeType)
        {
            dynamic jsonDataObj = null;
            if (!string.IsNullOrEmpty(filePath))
            {


                // For C:\docs\book\page.html the first candidate is C:\docs\data\data.json, the
                // data folder beside the file's own folder; if that file is absent,
                // C:\docs\book\data\data.json is tried instead.
                string jsonDataPath = Path.Combine(System.IO.Path.GetDirectoryName(filePath).Substring(0, System.IO.Path.GetDirectoryName(filePath).LastIndexOf("\\")), "data", "data.json");
                if (!File.Exists(jsonDataPath))
                {
                    jsonDataPath = Path.Combine(System.IO.Path.GetDirectoryName(filePath), "data", "data.json");
                }

                if (File.Exists(jsonDataPath))
                {
                    try
                    {
                        // Any read, parse or assignment failure is swallowed. Because jsonDataObj
                        // is set before the mode is assigned, a document that parsed but whose
                        // mode could not be set is still written back, only re-indented.
                        jsonDataObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(jsonDataPath));
                        jsonDataObj.mode.Value = modeType;
                    }
                    catch (Exception)
                    {
                    }
                    if (jsonDataObj != null)
                    {
                        // Serialized compactly first and then passed through ConvertJsonString, so
                        // the saved file keeps a readable four-space layout.
                        string jsSaveJson = JsonConvert.SerializeObject(jsonDataObj);
                        jsSaveJson = ConvertJsonString(jsSaveJson);
                        File.WriteAllText(jsonDataPath, jsSaveJson);
                    }
                }
            }
        }



        /// <summary>
        /// Returns true once the converter has exited, or when no process object came back,
        /// whatever the converter's exit code was; it returns false only when an exception is
        /// thrown.
        /// </summary>
        public static bool ChangeHtml2PDF(string sorceHtmlPath, string ToPDFPath)
        {
            bool result = false;
            try
            {
                ModifyHtmlMode(sorceHtmlPath, "preview");
                var fileUrl = @"file:///";
                fileUrl = System.IO.Path.Combine(fileUrl, sorceHtmlPath);
                // Asks for a PDF outline five levels deep, print media CSS and no smart shrinking;
                // source and destination are each quoted, so paths with spaces stay single
                // arguments.
                string command = string.Format(@"--outline-depth 5  --print-media-type --disable-smart-shrinking ""{0}"" ""{1}""", fileUrl, ToPDFPath);

                var bit64 = System.Environment.Is64BitProcess;
                ProcessStartInfo p = new ProcessStartInfo();
                // Picks the converter that matches the process bitness, from the x64 or x86 folder
                // under the add-in's HtmlToPDF directory in the application base.
                var appurl = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"addins\DALMELIO.Html\HtmlToPDF", bit64 ? "x64" : "x86", "wkhtmltopdf.exe");//相对路径

                p.FileName = appurl;//相对路径


                p.Arguments = command;
                p.WindowStyle = ProcessWindowStyle.Hidden;//隐藏窗体
                Process proc = Process.Start(p);

                if (proc != null)
                {
                    // Blocks the caller until conversion ends, so the finally block sets edit mode
                    // only after the converter has exited.
                    proc.WaitForExit();
                }
                result = true;
            }
            catch (System.Exception e)
            {
                result = false;
            }
            finally
            {
                // Runs after success and after failure alike, so data.json is set back to edit
                // mode even when starting the converter throws.
                ModifyHtmlMode(sorceHtmlPath, "edit");
            }

            return result;
        }


    }




    public static class HtmlHelper2
    {
        /// <summary>
        /// Does not run the script right away. It attaches a one-shot LoadingStateChanged handler,
        /// and the script runs the first time a later state change reports that loading has ended.
        /// True means only that the handler was attached.
        /// </summary>
        public static bool ExecuteJavaScript(string jsString, CefSharp.Wpf.ChromiumWebBrowser Browser)
        {
            bool result = false;
            try
            {
                // Starts as null so the lambda can refer to its own delegate when it unsubscribes.
                EventHandler<LoadingStateChangedEventArgs> handler = null;
                handler = (sender, args) =>
                {
                    //Wait for the Page to finish loading
                    if (args.IsLoading == false)
                    {
                        // Unsubscribing before running the script makes it run once, even if the
                        // page loads again later.
                        Browser.LoadingStateChanged -= handler;
                        Browser.ExecuteScriptAsync(jsString);
                    }
                };
                Browser.LoadingStateChanged += handler;
                result = true;
            }
            catch (System.Exception ex)
            {
                result = false;
            }
            return result;
        }

        private static string ConvertJsonString(string str)
        {
            JsonSerializer serializer = new JsonSerializer();
            JsonTextReader jtr = new JsonTextReader(new StringReader(str));
            object obj = serializer.Deserialize(jtr);
            if (obj != null)
            {
                StringWriter stringWriter = new StringWriter();
                JsonTextWriter jsonWriter = new JsonTextWriter(stringWriter)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 4,
                    IndentChar = ' '
                };
                serializer.Serialize(jsonWriter, obj);
                return stringWriter.ToString();
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Same lookup, mode change and rewrite as HtmlHelper.ModifyHtmlMode.
        /// </summary>
        public static void ModifyHtmlMode(string filePath, string modeType)
        {
            dynamic jsonDataObj = null;
            if (!string.IsNullOrEmpty(filePath))
            {


                string jsonDataPath = Path.Combine(System.IO.Path.GetDirectoryName(filePath).Substring(0, System.IO.Path.GetDirectoryName(filePath).LastIndexOf("\\")), "data", "data.json");
                if (!File.Exists(jsonDataPath))
                {
                    jsonDataPath = Path.Combine(System.IO.Path.GetDirectoryName(filePath), "data", "data.json");
                }

                if (File.Exists(jsonDataPath))
                {
                    try
                    {
                        jsonDataObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(jsonDataPath));
                        jsonDataObj.mode.Value = modeType;
                    }
                    catch (Exception)
                    {
                    }
                    if (jsonDataObj != null)
                    {
                        string jsSaveJson = JsonConvert.SerializeObject(jsonDataObj);
                        jsSaveJson = ConvertJsonString(jsSaveJson);
                        File.WriteAllText(jsonDataPath, jsSaveJson);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps and return rules as HtmlHelper.ChangeHtml2PDF.
        /// </summary>
        public static bool ChangeHtml2PDF(string sorceHtmlPath, string ToPDFPath)
        {
            bool result = false;
            try
            {
                ModifyHtmlMode(sorceHtmlPath, "preview");
                var fileUrl = @"file:///";
                fileUrl = System.IO.Path.Combine(fileUrl, sorceHtmlPath);
                string command = string.Format(@"--outline-depth 5  --print-media-type --disable-smart-shrinking ""{0}"" ""{1}""", fileUrl, ToPDFPath);

                var bit64 = System.Environment.Is64BitProcess;
                ProcessStartInfo p = new ProcessStartInfo();
                var appurl = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"addins\DALMELIO.Html\HtmlToPDF", bit64 ? "x64" : "x86", "wkhtmltopdf.exe");//相对路径

                p.FileName = appurl;//相对路径


                p.Arguments = command;
                p.WindowStyle = ProcessWindowStyle.Hidden;//隐藏窗体
                Process proc = Process.Start(p);

                if (proc != null)
                {
                    proc.WaitForExit();
                }
                result = true;
            }
            catch (System.Exception e)
            {
                result = false;
            }
            finally
            {
                // Sets edit mode back through HtmlHelper.ModifyHtmlMode, which does the same work
                // as this class's own copy.
                HtmlHelper.ModifyHtmlMode(sorceHtmlPath, "edit");
            }

            return result;
        }
    }
}
