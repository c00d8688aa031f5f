/*
 * A WinForms user control that hosts a CefSharp Chromium browser. It loads a local HTML page bound
 * to a page model, a URL or a raw HTML string, and can export the page as a PDF with bookmarks.
 * Cef is set up once, by the first instance whose constructor finds it uninitialized. The model is
 * handed to page script through a registered adapter object, and each model property change is
 * pushed back to the page by calling jsPropertyChanged. For export, SaveToPDF switches the model
 * to preview, waits for the page script to fill in bookmark JSON and prints to a temporary PDF,
 * then AddBookmarks copies its pages to the destination and rebuilds the outline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Navigation;
using System.Reflection;

namespace DALMELIO.Framework
{
    /// <summary>
    /// wfh浏览器
    /// </summary>
    public partial class Browser : UserControl
    {
        ChromiumWebBrowser browser;  //wfh浏览器组件

        /// <summary>
        /// Set only by LoadFile. GoTo uses it as the base path for anchors, and the FrameLoadEnd
        /// handler treats a chrome-error URL as a network failure only while it is empty.
        /// </summary>
        string _FilePath;
        public bool IsLoadedFile
        {
            get { return !string.IsNullOrEmpty(_FilePath); }
        }

        /// <summary>
        /// Shared with the page under the name "jsAdapter". It carries the model (JsDatas) and its
        /// JSON (datajson) for script to read, and SaveToPDF waits on JsDatas.bookmarks being
        /// filled in through it.
        /// </summary>
        JsObjectAdapter jsAdapter = new JsObjectAdapter();  //js模型适配器


        public Browser()
        {
            InitializeComponent();
            //初始化wfh
            if (!Cef.IsInitialized)
            {
                var settings = new CefSettings();
                //强制内核层到子进程路径,位数适配当前进程
                settings.BrowserSubprocessPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", "CefSharp.BrowserSubprocess.exe");
                //允许本地文件访问
                settings.CefCommandLineArgs.Add("allow-file-access-from-files", "1");
                settings.CachePath = AppDomain.CurrentDomain.BaseDirectory;
                // RegisterJsObject below uses the legacy binding API, so this flag is set here,
                // before any browser is created.
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;//启用js绑定
                Cef.Initialize(settings);
            }
            //初始化控件
            browser = new ChromiumWebBrowser("")
            {
                Dock = DockStyle.Fill,
                LifeSpanHandler = new LifeSpanHandler(),
                MenuHandler = new MenuHandler()
            };
            // Registered before any Load call so the object is reachable from the first page that
            // loads.
            browser.RegisterJsObject("jsAdapter", jsAdapter);
            this.Controls.Add(browser);
        }


        #region 加载

        /// <summary>
        /// 加载html本地文件
        /// </summary>
        /// <param name="file">html本地文件</param>
        /// <param name="model">模型数据类</param>
        /// <param name="bookmark">标签</param>
        public bool LoadFile(string file, HtmlPageModel model, string bookmark = null)
        {
            if (string.IsNullOrEmpty(file))
                throw new Exception("参数值file不能为空");
            if (model == null)
                throw new Exception("参数值model不能为空");
            if (!File.Exists(file))
                throw new Exception(string.Format("未找到文件[{0}]", file));
            //正在加载
            label1.Text = "正在加载文件，请稍候..";

            _FilePath = file;
            //设置js模型
            jsAdapter.JsDatas = model;
            // From here on, every model property change runs PageModel_PropertyChanged, which
            // calls jsPropertyChanged in the page.
            jsAdapter.JsDatas.PropertyChanged += PageModel_PropertyChanged;
            //创建扩展属性
            HtmlHelper.CreateJsonData(file, model, "edit");
            //设置js访问数据
            jsAdapter.datajson = JsonConvert.SerializeObject(model);
            //装载
            if (!string.IsNullOrEmpty(bookmark))
                browser.Load(file + "#" + bookmark);
            else
                browser.Load(file);
            // The handler hides or updates label1 once a frame finishes loading.
            browser.FrameLoadEnd += Browser_FrameLoadEnd;
            return true;
        }

        public void LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new Exception("参数值url不能为空");
            //正在加载
            label1.Text = "正在加载，请稍候..";
            browser.Load(url);
            browser.FrameLoadEnd += Browser_FrameLoadEnd;
        }

        public void LoadHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                throw new Exception("参数值doc不能为空");
            // No progress text is shown for raw HTML; the label is hidden at once.
            label1.Visible = false;
            browser.LoadHtml(html, true);
        }

        //很不精确的粗略判断
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // FrameLoadEnd is raised off the UI thread, so label1 is only touched through Invoke.
            // The handler runs once for each frame that finishes.
            this.Invoke(new MethodInvoker(() =>
            {
                if (string.IsNullOrEmpty(e.Url))
                {
                    label1.Text = "加载页面异常，请稍后重试..";
                }
                else if (string.IsNullOrEmpty(_FilePath) && e.Url.ToLower().StartsWith("chrome-error://"))  //加载失败
                {
                    // Reached only when no local file is loaded; for a loaded file, an error URL
                    // falls through and just hides the label.
                    label1.Text = "加载失败，请检查网络..";
                }
                else    //加载正常
                    label1.Visible = false;
            }));
        }

        #endregion


        #region 标签

        /// <summary>
        ///加载指定标签
        /// </summary>
        public bool GoTo(object bookmark)
        {
            // For example, a _FilePath of "C:\doc\a.html" and a bookmark of "sec2" load
            // "C:\doc\a.html#sec2".
            browser.Load(_FilePath + "#" + bookmark.ToString());
            return true;
        }

        /// <summary>
        /// 定义书签类
        /// </summary>
        class outline
        {
            /// <summary>
            /// Matched against the named destinations of the printed PDF. Entries with no match get
            /// no outline item.
            /// </summary>
            public string id { get; set; }

            public string level { get; set; }

            public string bookmark { get; set; }

            /// <summary>
            /// Empty for a top-level entry; otherwise it is the id of an entry that must come
            /// earlier in the list.
            /// </summary>
            public string parent { get; set; }
        }


        #endregion


        #region PDF

        /// <summary>
        /// 打印为PDF
        /// </summary>
        public void SaveToPDF(string dest)
        {
            // The finally block puts the model back in "edit" whether printing succeeds or throws.
            jsAdapter.JsDatas.mode = "preview";
            try
            {
                //切换文档到预览模式显示
                HtmlHelper.ExecuteJavaScript(browser, "jsPropertyChanged('mode');");
                //取标签内容
                jsAdapter.JsDatas.bookmarks = "";
                // bookmarks is cleared first, so the loop below waits for a fresh value from this
                // script call rather than a stale one.
                HtmlHelper.ExecuteJavaScript(browser, "jsCreateBookMarks();");
                var timeout = DateTime.Now.AddSeconds(30);
                while (string.IsNullOrEmpty(jsAdapter.JsDatas.bookmarks))
                {
                    if (DateTime.Now > timeout)
                        throw new Exception("取书签超时");
                    // Blocks the calling thread, checking every 20 ms for up to 30 seconds.
                    Thread.Sleep(20);
                }
                //转换为对象结构
                var outlinelst = JsonConvert.DeserializeObject<List<outline>>(jsAdapter.JsDatas.bookmarks);

                //打印为PDF
                var temppdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
                // The Guid gives each export its own temporary file. Reading Result blocks until
                // printing ends, and a false result becomes an exception.
                var task = browser.PrintToPdfAsync(temppdf, new PdfPrintSettings()
                {
                    //自定义边距
                    MarginType = CefPdfPrintMarginType.Custom,
                    MarginBottom = 0,
                    MarginTop = 40,
                    MarginLeft = 20,
                    MarginRight = 20,
                    HeaderFooterEnabled = false
                });
                if (!task.Result)
                    throw new Exception("打印为PDF失败");
                //添加书签
                AddBookmarks(temppdf, dest, outlinelst);
            }
            finally
            {
                jsAdapter.JsDatas.mode = "edit";
            }            
        }

        /// <summary>
        /// 给PDF加标签
        /// </summary>
        /// <param name="source">原始pdf文件</param>
        /// <param name="dest">目标pdf文件</param>
        /// <param name="bookmarks">标签</param>
        private void AddBookmarks(string source, string dest, List<outline> bookmarks)
        {
            using (PdfReader reader = new PdfReader(source))
            {
                using (PdfDocument doc = new PdfDocument(reader))
                {
                    using (PdfWriter writer = new PdfWriter(dest))
                    {
                        using (PdfDocument newDoc = new PdfDocument(writer))
                        {
                            // Copies every page, from 1 to the last, so the destination has the
                            // same pages as the printed file.
                            doc.CopyPagesTo(1, doc.GetNumberOfPages(), newDoc);



                            var root = doc.GetOutlines(false);

                            // Maps each destination name to its target. Bookmark ids are looked up
                            // here.
                            var _dest = doc.GetCatalog()?.GetNameTree(PdfName.Dests).GetNames();  //ID对应列表

                            var newOutline = newDoc.GetOutlines(true);
                            Dictionary<string, PdfOutline> mydict = new Dictionary<string, PdfOutline>();  //保存已创建列表的字典
                            foreach (var item in bookmarks)
                            {
                                if (_dest.ContainsKey(item.id))
                                {
                                    // mydict[item.parent] throws if the parent was skipped or
                                    // comes later in the list. Likewise, a repeated id makes
                                    // mydict.Add throw.
                                    PdfOutline lst = string.IsNullOrEmpty(item.parent) ? newOutline.AddOutline(item.bookmark) : mydict[item.parent].AddOutline(item.bookmark);
                                    // The destination object belongs to the source document, so it
                                    // is copied into newDoc before it is used.
                                    lst.AddDestination(PdfDestination.MakeDestination(_dest[item.id].CopyTo(newDoc)));
                                    mydict.Add(item.id, lst);
                                }
                            }

                            // Closing newDoc is what writes the finished outline and pages to
                            // dest.
                            newDoc.Close();
                        }

                        writer.Close();
                    }

                    doc.Close();
                }

                reader.Close();
            }
        }

        #endregion

        #region 辅助

        /// <summary>
        /// 属性值改变时，触发js事件
        /// </summary>
        private void PageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                string js = string.Format("jsPropertyChanged('{0}')", e.PropertyName);
                HtmlHelper.ExecuteJavaScript(browser, js);
            }
            catch (Exception ex)
            {
                // Script errors are logged and swallowed, so a model property change never fails
                // because of the page.
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        #endregion

    }
}
