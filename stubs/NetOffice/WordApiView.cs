// Stand-in for NetOffice.WordApi and NetOffice.OfficeApi: the window, view and command-bar members 031 sets to embed
// Word. Only reachable once a Word Application exists, which this stand-in never creates.
using System.Collections;
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class View
    {
        public bool ShowHiddenText { get; set; }
        public bool ShowTabs { get; set; }
        public bool ShowSpaces { get; set; }
        public bool ShowParagraphs { get; set; }
        public bool ShowHyphens { get; set; }
        public bool ShowAll { get; set; }
        public bool ShowOptionalBreaks { get; set; }
        public bool ShowObjectAnchors { get; set; }
        public bool ShowHighlight { get; set; }
        public WdViewType Type { get; set; }
        public Zoom Zoom { get; } = new Zoom();
    }

    public class Zoom
    {
        public WdPageFit PageFit { get; set; }
    }

    public class Pane
    {
        public View View { get; } = new View();
    }

    public class Options
    {
        public bool UpdateFieldsAtPrint { get; set; }
        public bool UpdateLinksAtPrint { get; set; }
        public bool PrintBackgrounds { get; set; }
        public bool PrintProperties { get; set; }
        public bool PrintHiddenText { get; set; }
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdWindowState { wdWindowStateNormal = 0, wdWindowStateMaximize = 1, wdWindowStateMinimize = 2 }
    public enum WdPageFit { wdPageFitNone = 0, wdPageFitFullPage = 1, wdPageFitBestFit = 2, wdPageFitTextFit = 3 }
    public enum WdViewType { wdNormalView = 1, wdOutlineView = 2, wdPrintView = 3, wdPrintPreview = 4, wdMasterView = 5, wdWebView = 6, wdReadingView = 7 }
}

namespace NetOffice.OfficeApi
{
    public class CommandBar
    {
        public bool Visible { get; set; }
        public MsoBarProtection Protection { get; set; }
    }

    public class CommandBars : IEnumerable<CommandBar>
    {
        readonly List<CommandBar> bars = new List<CommandBar>();
        public IEnumerator<CommandBar> GetEnumerator() { return bars.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return bars.GetEnumerator(); }
    }
}

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoBarProtection { msoBarNoProtection = 0, msoBarNoCustomize = 1, msoBarNoResize = 2, msoBarNoMove = 4, msoBarNoChangeVisible = 8, msoBarNoChangeDock = 16, msoBarNoVerticalDock = 32, msoBarNoHorizontalDock = 64 }
}
