// Stand-in for NetOffice.WordApi: the Word object model members the project calls. Word itself (a host program) is
// not present, so starting it throws a COMException, the same failure a machine without Word gives; callers catch it.
using System;
using System.Runtime.InteropServices;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Application : IDisposable
    {
        public Application()
        {
            throw new COMException("Microsoft Word is not installed (Word.Application class not registered).", unchecked((int)0x80040154));
        }

        public bool Visible { get; set; }
        public string Version { get; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get; }
        public Selection Selection { get; }
        public Window ActiveWindow { get; }
        public bool ShowWindowsInTaskbar { get; set; }
        public Options Options { get; }
        public NetOffice.OfficeApi.CommandBars CommandBars { get; }
        public void Quit(object saveChanges = null, object originalFormat = null, object routeDocument = null) { }
        public void Dispose() { }
    }

    public class Window
    {
        public string Caption { get; set; }
        public void ToggleRibbon() { }
        public View View { get; }
        public Pane ActivePane { get; }
        public bool DisplayScreenTips { get; set; }
        public WdWindowState WindowState { get; set; }
        public int UsableHeight { get; }
    }

    public class Documents
    {
        public Document OpenNoRepairDialog(object fileName, params object[] args) { throw new NotSupportedException(); }
        public Application Application { get; }
        public Document Add(object template = null, object newTemplate = null, object documentType = null, object visible = null) { throw new NotSupportedException(); }
        public void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null) { }
    }

    public class Document
    {
        public Bookmarks Bookmarks { get; }
        public bool SpellingChecked { get; set; }
        public bool ShowSpellingErrors { get; set; }
        public void Activate() { }
        public void Save() { }
        public void SaveAs(object fileName, params object[] args) { }
        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, params object[] args) { }
        public void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null) { }
    }

    public class Bookmarks
    {
        public bool Exists(string name) { return false; }
    }

    public class Font
    {
        public WdColor Color { get; set; }
    }

    public class Selection
    {
        public Font Font { get; }
        public int EndKey(object unit = null, object extend = null) { return 0; }
        public object GoTo(object what = null, object which = null, object count = null, object name = null) { return null; }
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdSentence = 3, wdParagraph = 4, wdLine = 5, wdStory = 6 }
    public enum WdMovementType { wdMove = 0, wdExtend = 1 }
    public enum WdColor { wdColorAutomatic = -16777216, wdColorBlack = 0 }
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1, wdExportCreateWordBookmarks = 2 }
    public enum WdSaveOptions { wdPromptToSaveChanges = -2, wdSaveChanges = -1, wdDoNotSaveChanges = 0 }
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatPDF = 17, wdFormatDocumentDefault = 16 }
    public enum WdAlertLevel { wdAlertsAll = -1, wdAlertsMessageBox = -2, wdAlertsNone = 0 }
    public enum WdGoToItem { wdGoToBookmark = -1, wdGoToPage = 1 }
    public enum WdGoToDirection { wdGoToFirst = 1, wdGoToLast = -1, wdGoToNext = 2, wdGoToPrevious = 3, wdGoToAbsolute = 1, wdGoToRelative = 2 }
    public enum WdOriginalFormat { wdWordDocument = 0, wdOriginalDocumentFormat = 1, wdPromptUser = 2 }
}
