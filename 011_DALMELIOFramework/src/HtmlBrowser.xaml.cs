/*
 * Wraps a WinForms Browser in a WPF user control by placing it in the XAML host element. Each
 * public method first calls InitBrowser, which creates and attaches the Browser on first use, and
 * then hands the call to that Browser. LoadFile and GoTo log failures and rethrow them with a
 * prefixed message. SaveToPDF lets exceptions pass through unchanged.
 */
using System;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// HtmlBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class HtmlBrowser : UserControl
    {
        /// <summary>
        /// 浏览器
        /// </summary>
        public Browser Browser { get; set; }

        public HtmlBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Repeated calls reuse the existing Browser and reassign the host child only when it
        /// differs, so every public method can call this first.
        /// </summary>
        private void InitBrowser()
        {
            if (this.Browser == null)
            {
                this.Browser = new Browser();
            }
            // A WinForms control shows only as the child of the WindowsFormsHost.
            if (host.Child != this.Browser) host.Child = this.Browser;
            // Bindings in the XAML then resolve against this control itself, including its Browser
            // property.
            this.DataContext = this;
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="file">html文件</param>
        /// <param name="model">模型数据</param>
        /// <param name="bookmark">标签</param>
        public bool LoadFile(string file, HtmlPageModel model, string bookmark = null)
        {
            try
            {
                InitBrowser();
                return Browser.LoadFile(file, model,bookmark);
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                // The original exception is kept as InnerException, so callers get the prefixed
                // message and the full cause.
                throw new Exception(string.Format("装载文件失败：{0}", ex.Message), ex);   //向上层抛出错误信息
            }
        }

        /// <summary>
        /// 跳转标签
        /// </summary>
        /// <param name="bookmark">标签名</param>        
        public bool GoTo(string bookmark)
        {
            try
            {
                InitBrowser();
                return Browser.GoTo(bookmark);
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                throw new Exception(string.Format("跳转书签失败：{0}", ex.Message), ex);   //向上层抛出错误信息
            }
        }

        /// <summary>
        /// 打印为PDF
        /// </summary>
        /// <param name="dest">目标Pdf文件</param>
        public void SaveToPDF(string dest)
        {
            InitBrowser();
            // There is no try/catch here, so errors from Browser.SaveToPDF reach the caller
            // unlogged and unwrapped.
            Browser.SaveToPDF(dest);
        }
    }
}
