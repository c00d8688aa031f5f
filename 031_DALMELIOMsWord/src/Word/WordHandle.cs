/*
 * Drives a Word or WPS instance through NetOffice COM. Open takes a Documents collection and its
 * Application and opens the file without the repair dialog. It then finds the application's
 * top-level window by its caption, moves that window off-screen as a tool window, and turns off
 * the ribbon, toolbars, formatting marks and print options. The window handle kept in _appWnd
 * gates both close methods, and _parentWnd is given back to the window when the process is closed.
 * SaveAs and Goto pass the opened _doc to the framework WordHelper, and SaveAs first waits on a
 * static event shared by all instances.
 */
extern alias fw;
using System;
using System.IO;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using DALMELIO.Core.ViewModels;
using NetOffice.OfficeApi;
using System.Reflection;
using NetOffice.OfficeApi.Enums;
using DALMELIO.Core.Util;
using WordHelper = fw::DALMELIO.Framework.WordHelper;
using WindowsHelper = fw::DALMELIO.Framework.WindowsHelper;

namespace DALMELIO.MsWord.Word;

public class WordHandle
{
     /// <summary>
     /// Top-level window handle found by caption in Open; it stays zero if opening failed, and both
     /// close methods then do nothing.
     /// </summary>
     public IntPtr _appWnd = IntPtr.Zero;
     /// <summary>
     /// Parent of the Word window, read before restyling and given back to it in CloseDocAndProcess
     /// before WM_CLOSE is sent.
     /// </summary>
     public IntPtr _parentWnd = IntPtr.Zero;
     public NetOffice.WordApi.Application _wordApp;
     public NetOffice.WordApi.Document _doc;
     private string _curFilePath = string.Empty;
     private DateTime dtOfSelectControl = DateTime.Now;
     private BaseDataModel model;
    
     /// <summary>
     /// Filled by GetWindowThreadProcessId from the window handle found in Open.
     /// </summary>
     public int ProcessId;
     /// <summary>
     /// Set to 3 when the title ending in " - Word" is tried, and to -1 when the WPS titles are
     /// tried; it is left unchanged when the first " - Microsoft Word" title matches.
     /// </summary>
     public int OfficeVersion;

    /// <summary>
    /// 初始化 Word 程序，隐藏相关设置
    /// </summary>
    private void InitWordApp()
    {
        // One try covers all the settings, so the first property that throws skips every setting
        // after it, and the error is swallowed.
        try
        {
            _wordApp.ShowWindowsInTaskbar = false;

            //affect layout
            _wordApp.ActiveWindow.View.ShowHiddenText = false;
            _wordApp.ActiveWindow.View.ShowTabs = false;
            _wordApp.ActiveWindow.View.ShowSpaces = false;
            _wordApp.ActiveWindow.View.ShowParagraphs = true;
            _wordApp.ActiveWindow.View.ShowHyphens = false;
            _wordApp.ActiveWindow.View.ShowAll = false;

            //Hide tips
            _wordApp.ActiveWindow.DisplayScreenTips = false;
            _wordApp.ActiveWindow.View.ShowHiddenText = false;
            _wordApp.ActiveWindow.View.ShowOptionalBreaks = false;
            _wordApp.ActiveWindow.View.ShowObjectAnchors = false;
            _wordApp.ActiveWindow.View.ShowHighlight = false;

            //Hide Print content
            _wordApp.Options.UpdateFieldsAtPrint = false;
            _wordApp.Options.UpdateLinksAtPrint = false;
            _wordApp.Options.PrintBackgrounds = false;
            _wordApp.Options.PrintProperties = false;
            _wordApp.Options.PrintHiddenText = false;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 关闭 Word 文档，且不关闭进程
    /// </summary>
    public void CloseDoc()
    {
        try
        {
            if (_appWnd != IntPtr.Zero)
            {
                _wordApp.Visible = false;
                // wdSaveChanges makes Close save edits without prompting; the other two optional
                // arguments are left as Type.Missing.
                object aa = WdSaveOptions.wdSaveChanges;
                object missing = Type.Missing;
                object missing2 = Type.Missing;
                _doc.Close(aa, missing, missing2);
                // The COM reference is released after closing, so _doc must not be used again
                // until the next Open.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_doc);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// 关闭 Word 进程
    /// </summary>
    public void CloseDocAndProcess()
    {
        // Any failure, including one inside the finally block, is swallowed without a message.
        try
        {
            if (_appWnd != IntPtr.Zero)
            {
                _wordApp.Visible = false;
                _wordApp.ActiveWindow.ToggleRibbon();
                object aa = WdSaveOptions.wdSaveChanges;
                object missing = Type.Missing;
                object missing2 = Type.Missing;
                try
                {
                    // Closes every open document of the application, not only _doc, and saves
                    // their changes.
                    _wordApp.Documents.Close(aa, missing, missing2);
                }
                finally
                {
                    // The finally block runs even when closing the documents throws: the window
                    // gets its parent back, receives WM_CLOSE, and the stored path is cleared.
                    WindowsHelper.SetParent(_appWnd, _parentWnd);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_doc);
                    // WM_CLOSE asks the application window itself to close.
                    WindowsHelper.SendMessage(_appWnd, WindowsHelper.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);

                    _curFilePath = string.Empty;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 打开文档
    /// </summary>
    public void Open(string file, NetOffice.WordApi.Documents _docs, BaseDataModel modelSource)
    {
        // _wordApp is assigned before the try, so it is set even when opening fails; the method
        // then returns early and leaves _appWnd unchanged.
        _wordApp = _docs.Application;
        try
        {
            _curFilePath = file;
            object missing = Missing.Value;
            // Opening, activating and maximizing run together through AsyncHelper.RunSync; only
            // OpenAndRepair is given (false), and the other optional arguments get Missing.Value.
            AsyncHelper.RunSync(() =>
            {
                _doc = _docs.OpenNoRepairDialog(file, missing, missing, missing,
                          missing, missing, missing, missing, missing, missing,
                          missing, missing, false, missing, missing, missing);
                _doc.Activate();
                _wordApp.ActiveWindow.WindowState = WdWindowState.wdWindowStateMaximize;
            });

            this.model = modelSource;
            string document_name = Path.GetFileName(file);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message + "     " + ex.InnerException);
            return;
        }

        // 设置 Word 窗口到相应位置
        _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - Microsoft Word");
        //如果不是Microsoft Word，则寻找其他版本
        if (_appWnd == (IntPtr)0)
        {
            OfficeVersion = 3;
            _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - Word");
        }
        if (_appWnd == (IntPtr)0)
        {
            OfficeVersion = -1; //WPS
            _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - WPS 文字");
        }
        if (_appWnd == (IntPtr)0)
        {
            OfficeVersion = -1; //WPS Compatible
            _appWnd = WindowsHelper.FindWindow("OpusApp", _wordApp.ActiveWindow.Caption + " - WPS 文字 - 兼容模式");
        }
        WindowsHelper.GetWindowThreadProcessId(_appWnd, out ProcessId);
        //隐藏菜单，移动窗口到(0,0)
        _parentWnd = WindowsHelper.GetParent(_appWnd);
        // The window is first collapsed to zero size at the origin, then given WS_EX_TOOLWINDOW,
        // which keeps it off the taskbar, then placed at x = -1000 with width 800, so its right
        // edge at -200 lies left of the primary screen.
        WindowsHelper.MoveWindow(_appWnd, 0, 0, 0, 0, true);
        WindowsHelper.SetWindowLong(_appWnd, WindowsHelper.WIN_API_CONTSTANTS.GWL_EXSTYLE, WindowsHelper.WIN_API_CONTSTANTS.WS_EX_TOOLWINDOW);
        WindowsHelper.MoveWindow(_appWnd, -1000, 0, 800, 600, true);
        try
        {
            // ToggleRibbon flips the ribbon state; if the usable height shrank, for example from
            // 700 to 550, the ribbon was just expanded, so it is toggled back and the larger
            // editing area is kept.
            int usableHeight = _wordApp.ActiveWindow.UsableHeight;
            _wordApp.ActiveWindow.ToggleRibbon();
            if (_wordApp.ActiveWindow.UsableHeight < usableHeight)
            {
                _wordApp.ActiveWindow.ToggleRibbon();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        // 隐藏相关设置
        InitWordApp();

        try
        {
            // The spelling settings have their own try, so a failure there does not stop the view
            // setup below.
            _doc.SpellingChecked = false;
            _doc.ShowSpellingErrors = false;
        }
        catch (Exception ex2)
        {
            Console.WriteLine(ex2.Message);
        }
        // Toolbars are hidden through AsyncHelper.RunAsync; bars whose protection forbids
        // visibility changes are skipped, and any bar that throws is ignored.
        AsyncHelper.RunAsync(() =>
        {
            // 隐藏工具栏
            foreach (NetOffice.OfficeApi.CommandBar item in _wordApp.CommandBars)
            {
                try
                {
                    if (item.Visible && item.Protection != MsoBarProtection.msoBarNoChangeVisible)
                    {
                        item.Visible = false;
                    }
                }
                catch (Exception)
                {
                }
            }
        });

        // 设置 Word 文档视图模式
        _wordApp.ActiveWindow.ActivePane.View.Zoom.PageFit = NetOffice.WordApi.Enums.WdPageFit.wdPageFitBestFit;
        _wordApp.ActiveWindow.ActivePane.View.Type = WdViewType.wdPrintView;
    }

    /// <summary>
    /// Static, so it is shared by every WordHandle; an AutoResetEvent resets itself after it
    /// releases one waiter.
    /// </summary>
    private static System.Threading.AutoResetEvent mEvent = 
        new System.Threading.AutoResetEvent(false);//实例化Auto阻塞对象

    private string GetPath()
    {
        // Joins three values from the settings data model with backslashes, for example A\B\C,
        // under the template folder of the application base directory.
        var addData = new DataModel("设置");
       var path =  addData.GetValue("地区").ToSafeString()
        + "\\" + addData.GetValue("行业").ToSafeString() + "\\" + addData.GetValue("专业").ToSafeString();
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template", path);
    }

    /// <summary>
    /// 另存文档
    /// </summary>
    public bool SaveAs(string dest, Core.Documents.DocType type)
    {
        bool result = false;
        // WaitOne returns after a Set or after 4000 ms, whichever comes first; its return value is
        // ignored, so saving goes ahead either way.
        mEvent.WaitOne(4000); //关联控件编辑数据时，先等编辑处理完成

        // Only Pdf and WpsOffice are handled; any other type returns false without saving.
        switch (type)
        {
            case Core.Documents.DocType.Pdf:
                result = WordHelper.WordToPDF(dest,_doc);
             break;
            case Core.Documents.DocType.WpsOffice:
                result = WordHelper.WordsaveAs(dest,_doc);
                break;
        }

        return result;
    }

    /// <summary>
    /// 定位 Word 文档
    /// </summary>
    /// <param name="BookMarkName"></param>
    public void Goto(object BookMarkName)
    {
       // A non-string argument becomes null through the as cast before it reaches WordHelper.Goto.
       WordHelper.Goto(BookMarkName as string, _wordApp, _doc);
    }

}
