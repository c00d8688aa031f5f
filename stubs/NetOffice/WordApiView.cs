// Stand-in for NetOffice.WordApi and NetOffice.OfficeApi: the window, view and command-bar members 031 sets to embed
// Word (interfaces: only reachable once a Word Application exists, which this stand-in never creates).
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public interface View
    {
        bool ShowHiddenText { get; set; }
        bool ShowTabs { get; set; }
        bool ShowSpaces { get; set; }
        bool ShowParagraphs { get; set; }
        bool ShowHyphens { get; set; }
        bool ShowAll { get; set; }
        bool ShowOptionalBreaks { get; set; }
        bool ShowObjectAnchors { get; set; }
        bool ShowHighlight { get; set; }
        WdViewType Type { get; set; }
        Zoom Zoom { get; }
    }

    public interface Zoom
    {
        WdPageFit PageFit { get; set; }
    }

    public interface Pane
    {
        View View { get; }
    }

    public interface Options
    {
        bool UpdateFieldsAtPrint { get; set; }
        bool UpdateLinksAtPrint { get; set; }
        bool PrintBackgrounds { get; set; }
        bool PrintProperties { get; set; }
        bool PrintHiddenText { get; set; }
    }
}

namespace NetOffice.WordApi.Enums
{
    public enum WdWindowState { wdWindowStateMaximize = 1 }
    public enum WdPageFit { wdPageFitBestFit = 2 }
    public enum WdViewType { wdPrintView = 3 }
}

namespace NetOffice.OfficeApi
{
    public interface CommandBar
    {
        bool Visible { get; set; }
        MsoBarProtection Protection { get; set; }
    }

    public interface CommandBars : IEnumerable<CommandBar> { }
}

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoBarProtection { msoBarNoChangeVisible = 8 }
}
