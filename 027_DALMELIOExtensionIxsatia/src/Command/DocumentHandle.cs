/*
 * Wraps a viewer control so the document host can drive it through IDocumentHandler. The
 * constructor builds one Main viewer for the current SelectCA.CAType. Each later navigation, load,
 * print, reload, save and seal-count call reads SelectCA.CAType again and forwards to one of three
 * views on Viewer.Model: ViewTel, ViewGALMEVAN or View. Close instead ignores the CA type and
 * works on all three views. Every bool method except SaveAs returns true once its call has been
 * forwarded.
 */
namespace DALMELIO.Extension.Ixsatia.Command {
    using System;
    using System.Windows.Controls;

    using DALMELIO.Core;
    using DALMELIO.Core.Documents;

    /// <summary>
    /// SA200文档接口封装
    /// </summary>
    public class DocumentHandle : IDocumentHandler {
        /// <summary>
        /// 文档展示区域
        /// </summary>
        private Main Viewer;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentHandle() {
            try {
                // Main receives the CA type as it stands at construction. The methods below
                // re-read SelectCA.CAType on each call, so they follow its current value rather
                // than this one.
                Viewer = new Main(SelectCA.CAType);
            }
            catch (Exception e) {
                // The full exception goes to the log. The exception rethrown to the caller carries
                // only the original message text, appended after the Chinese prefix.
                GEB7Logger.Error($"签章组件初始化异常", e);
                throw new Exception($"签章组件初始化异常，{e.Message}");
            }
        }
        /// <summary>
        /// 改变文档查看器的显示状态
        /// </summary>
        /// <param name="state">文档查看器状态类型</param>
        /// <returns></returns>
        public bool ChangeViewerState(ViewerState state) {
            return true;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        public bool Close() {
            // Each of the three views that is not null gets closed, whatever the CA type. If all
            // three are null, nothing is closed and the method still reports true.
            if (Viewer.Model.View != null)
                Viewer.Model.View.Close();

            if (Viewer.Model.ViewTel != null)
                Viewer.Model.ViewTel.Close();

            if (Viewer.Model.ViewGALMEVAN != null)
                Viewer.Model.ViewGALMEVAN.Close();

            return true;
        }

        /// <summary>
        /// 获取文档查看器
        /// </summary>
        /// <returns></returns>
        public UserControl GetViewer() {
            // Returns the single Main instance created in the constructor, so the control handed
            // out is the same object the other methods drive.
            return Viewer;
        }

        /// <summary>
        /// 跳转到指定位置
        /// </summary>
        /// <param name="dest">目标位置</param>
        /// <returns></returns>
        public bool GoTo(object dest) {
            // Same dispatch as everywhere else: mobile certificate uses ViewTel, the shared
            // mutual-recognition CA uses ViewGALMEVAN, and any other type uses View. Unlike Print and
            // Save, there is no null check before the call.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {

                Viewer.Model.ViewTel.GoTo(dest);
            }
            else if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                Viewer.Model.ViewGALMEVAN.Goto(dest);
            }
            else {
                Viewer.Model.View.GoTo(dest);
            }
            return true;
        }

        /// <summary>
        /// 根据页码，前往某页
        /// </summary>
        /// <param name="page">页码</param>
        /// <returns></returns>
        public bool GoToPage(int page) {
            // The page number is passed through unchanged, so its valid range, and whether
            // counting starts at zero or one, are set by the view that receives it.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                Viewer.Model.ViewTel.GoToPage(page);
            }
            else if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                Viewer.Model.ViewGALMEVAN.GoToPage(page);
            }
            else {
                Viewer.Model.View.GoToPage(page);
            }
            return true;
        }

        /// <summary>
        /// 加载文档
        /// </summary>
        /// <param name="opt">文档加载参数对象</param>
        /// <returns></returns>
        public bool Load(Options opt) {
            // FileName and ReadOnly are the only Options members used here. The method returns
            // true once the chosen view's OpenFile call returns.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                Viewer.Model.ViewTel.OpenFile(opt.FileName, opt.ReadOnly);
            }
            else if(SelectCA.CAType==SelectCA.CA方式类型.全国共享互认CA) {
                Viewer.Model.ViewGALMEVAN.OpenFile(opt.FileName, opt.ReadOnly);
            }
            else {
                Viewer.Model.View.OpenFile(opt.FileName, opt.ReadOnly);
            }
            return true;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <returns></returns>
        public bool Print() {
            // Each branch checks only the view it is about to call. If that view is null, printing
            // is skipped but true is still returned, so the result does not show whether anything
            // printed.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                if (Viewer.Model.ViewTel != null)
                    Viewer.Model.ViewTel.Print();
            }
            else if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                if (Viewer.Model.ViewGALMEVAN != null)
                    Viewer.Model.ViewGALMEVAN.Print();
            }
            else {
                if (Viewer.Model.View != null)
                {
                    Viewer.Model.View.Print();
                }
            }

            return true;
        }
        /// <summary>
        /// 重新加载
        /// </summary>
        /// <returns></returns>
        public bool ReLoad() {
            // Same pattern as Print: when the view for the current CA type is null, this does
            // nothing and still returns true.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                if (Viewer.Model.ViewTel != null)
                    Viewer.Model.ViewTel.ReLoad();
            }
            else if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                if (Viewer.Model.ViewGALMEVAN != null)
                    Viewer.Model.ViewGALMEVAN.ReLoad();
            }
            else {
                if (Viewer.Model.View != null)
                {
                    Viewer.Model.View.ReLoad();
                }
            }


            return true;
        }
        /// <summary>
        /// 保存文档
        /// </summary>
        /// <returns></returns>
        public bool Save() {
            // When the view for the current CA type is null, saving is skipped yet true is
            // returned, so the result does not show whether the document was written.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                if (Viewer.Model.ViewTel != null)
                    Viewer.Model.ViewTel.Save();
            }
            else if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                if (Viewer.Model.ViewGALMEVAN != null)
                    Viewer.Model.ViewGALMEVAN.Save();
            }
            else {
                if (Viewer.Model.View != null)
                {
                    Viewer.Model.View.Save();
                }
            }

            return true;
        }

        /// <summary>
        /// 文档另存为
        /// </summary>
        /// <param name="dest">目标路径</param>
        /// <returns></returns>
        public bool SaveAs(string dest) {
            return false;
        }

        /// <summary>
        /// 获取文档中签章数
        /// </summary>
        /// <returns></returns>
        public int GetSealCount() {
            // Every branch returns at once, so the second test being a plain if rather than
            // else-if does not change which view is asked. The count comes from that single view.
            if (SelectCA.CAType == SelectCA.CA方式类型.手机移动证书) {
                return Viewer.Model.ViewTel.GetSealCount();
            }
            if (SelectCA.CAType == SelectCA.CA方式类型.全国共享互认CA) {
                return Viewer.Model.ViewGALMEVAN.GetSealCount();
            }
            else {
                return Viewer.Model.View.GetSealCount();
            }
         
        }
    }
}
