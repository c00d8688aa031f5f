/*
 * Hosts a running Word instance inside this user control through NetOffice automation and Win32
 * window calls. ShowDoc starts Word if needed, opens the file, finds Word's top-level window,
 * reparents it into the control and sizes it. SaveAs exports the open document to PDF. CloseDoc
 * closes the documents, returns the window to its old parent and quits Word. The COM objects and
 * window handles live in fields shared by these methods, so SaveAs only works after ShowDoc has
 * opened a document. CloseDoc does nothing until a window handle has been found.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NetOffice.WordApi.Enums;

namespace DALMELIO.Framework {
    public partial class WordOcx : UserControl {
        public NetOffice.WordApi.Application _wordApp = null;
        public NetOffice.WordApi.Documents _docs = null;
        public NetOffice.WordApi.Document _doc = null;
        /// <summary>
        /// Set to Missing.Value in the constructor and passed for COM parameters that keep their
        /// defaults.
        /// </summary>
        public object missing = null;

        #region 控制word窗体大小的变量

        public string _curFilePath = string.Empty;
        private IntPtr _appWnd = IntPtr.Zero;
        /// <summary>
        /// Parent of Word's window before reparenting; CloseDoc restores it.
        /// </summary>
        private IntPtr _parentWnd = IntPtr.Zero;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public WordOcx() {
            InitializeComponent();
            this.missing = System.Reflection.Missing.Value;
        }

        /// <summary>
        /// 关闭word
        /// </summary>
        public void CloseDoc(bool tosave) {
            try {
                // Cleanup runs only for an embedded window. With no handle, the method returns
                // without touching Word.
                if (_appWnd != IntPtr.Zero) {
                    try {
                        _wordApp.Visible = false;
                        _wordApp.ActiveWindow.ToggleRibbon();
                        // tosave decides whether Word writes changes back into the open file
                        // before closing.
                        var save = tosave ? WdSaveOptions.wdSaveChanges : WdSaveOptions.wdDoNotSaveChanges;
                        object OriginalFormat = Type.Missing;
                        object RouteDocument = Type.Missing;
                        _wordApp.Documents.Close(save, OriginalFormat, RouteDocument);
                    } finally {
                        // This cleanup runs even if closing fails. Word's window goes back to its
                        // original parent, Word quits, and every field is reset so a later ShowDoc
                        // starts fresh.
                        WindowsHelper.SetParent(_appWnd, _parentWnd);
                        _wordApp.Quit();
                        _doc = null;
                        _docs = null;
                        _wordApp = null;
                        WindowsHelper.SendMessage(_appWnd, WindowsHelper.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        _appWnd = IntPtr.Zero;
                        _curFilePath = string.Empty;
                    }
                }
            } catch (Exception ex) {
                // Errors are logged to the console and rethrown to the caller.
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        public void SaveAs(string dest, bool bookmark) {
            // An existing target is deleted first. The export always writes PDF whatever the
            // target's extension, with heading bookmarks only when bookmark is true.
            if (File.Exists(dest)) File.Delete(dest);
            NetOffice.WordApi.Enums.WdExportCreateBookmarks wcb = bookmark ? WdExportCreateBookmarks.wdExportCreateHeadingBookmarks : WdExportCreateBookmarks.wdExportCreateNoBookmarks;
            _doc.ExportAsFixedFormat(dest, WdExportFormat.wdExportFormatPDF, false, null, null, null, null, null, null, null, wcb);

        }

        /// <summary>
        /// 显示文档
        /// </summary>
        /// <param name="file"></param>
        /// <param name="protect"></param>
        public void ShowDoc(string file, bool protect) {
            try {
                // Word starts only on the first call; later calls reuse the instance and its
                // Documents collection.
                if (_wordApp == null) {
                    try {
                        this._wordApp = new NetOffice.WordApi.Application();
                        // A version below 12, or any failure to start Word or parse its version,
                        // shows a message and drops the instance, leaving _wordApp null.
                        if (decimal.Parse(_wordApp.Version) < 12) {
                            MessageBox.Show("系统需要安装 Microsoft Office 2007 或更高版本!");
                            DropWordApp();
                            return;
                        }
                    } catch {
                        MessageBox.Show("系统需要安装 Microsoft Office 2007 或更高版本!");
                        DropWordApp();
                        return;
                    }
                    this._docs = _wordApp.Documents;
                }
                try {
                    file = Path.GetFullPath(file);
                    _curFilePath = file;
                    // Opens without the repair dialog. An open failure is only logged, and the
                    // window lookup below still runs.
                    _doc = _docs.OpenNoRepairDialog(file, missing, missing, missing, missing,
                        missing, missing, missing, missing, missing, missing, missing, false,
                        missing, missing, missing);
                } catch (Exception ex) {
                    Console.WriteLine(ex.Message + "     " + ex.InnerException);
                }

                // Word's main window is found by class name and a caption built from the active
                // window's caption. The longer caption suffix is tried first, then the shorter
                // one.
                _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - Microsoft Word");
                if (_appWnd == IntPtr.Zero)
                    _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - Word");
                _parentWnd = WindowsHelper.GetParent(_appWnd);
                // The old parent is saved before reparenting so CloseDoc can restore it.
                WindowsHelper.SetParent(_appWnd, this.Handle);

                _wordApp.Visible = true;
                WindowsHelper.MoveWindow(_appWnd, 0, 0, this.Width, this.Height, true);
            } catch (Exception ex) {
                Console.WriteLine(ex.Message + "     " + ex.InnerException);
            }
        }

        private void DropWordApp() {
            // The field is cleared before Quit, so it ends up null even if Quit throws; a Quit
            // error is only logged.
            var app = _wordApp;
            _wordApp = null;
            if (app == null) return;
            try { app.Quit(); } catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        public void WordOcx_SizeChanged(object sender, EventArgs e) {
            int wordstyles = WindowsHelper.GetWindowLong(_appWnd, WindowsHelper.GWL_STYLE);
            // Clears three style bit groups on Word's window. It then places the window 7 pixels
            // above the control's top with 7 pixels of extra height, so its bottom edge still
            // lines up with the control's bottom.
            WindowsHelper.SetWindowLong(_appWnd, WindowsHelper.GWL_STYLE, wordstyles & ~0xC0000 & ~0x20000 & ~0x400000);
            WindowsHelper.MoveWindow(_appWnd, 0, -7, this.Width, this.Height + 7, true);
        }
    }
}
