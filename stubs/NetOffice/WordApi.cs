// Stand-in for NetOffice.WordApi: the Word object model members the project calls. Word itself (a host program) is
// not present, so starting it throws a COMException, the same failure a machine without Word gives; callers catch it.
// The objects a running Word hands out are therefore only interfaces here: nothing ever makes one.
using System;
using System.Runtime.InteropServices;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Application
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
    }

    public interface Window
    {
        string Caption { get; set; }
        void ToggleRibbon();
        View View { get; }
        Pane ActivePane { get; }
        bool DisplayScreenTips { get; set; }
        WdWindowState WindowState { get; set; }
        int UsableHeight { get; }
    }

    public interface Documents
    {
        Document OpenNoRepairDialog(object fileName, params object[] args);
        Application Application { get; }
        Document Add(object template = null, object newTemplate = null, object documentType = null, object visible = null);
        void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null);
    }

    public interface Document
    {
        Bookmarks Bookmarks { get; }
        bool SpellingChecked { get; set; }
        bool ShowSpellingErrors { get; set; }
        void Activate();
        void Save();
        void SaveAs(object fileName, params object[] args);
        void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, params object[] args);
        void Close(object saveChanges = null, object originalFormat = null, object routeDocument = null);
    }

    public interface Bookmarks
    {
        bool Exists(string name);
    }

    public interface Font
    {
        WdColor Color { get; set; }
    }

    public interface Selection
    {
        Font Font { get; }
        int EndKey(object unit = null, object extend = null);
        object GoTo(object what = null, object which = null, object count = null, object name = null);
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdUnits { wdStory = 6 }
    public enum WdMovementType { wdExtend = 1 }
    public enum WdColor { }
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1 }
    public enum WdSaveOptions { wdSaveChanges = -1, wdDoNotSaveChanges = 0 }
    public enum WdSaveFormat { wdFormatDocumentDefault = 16 }
    public enum WdAlertLevel { wdAlertsNone = 0 }
    public enum WdGoToItem { wdGoToBookmark = -1, wdGoToPage = 1 }
    public enum WdGoToDirection { wdGoToAbsolute = 1 }
}
