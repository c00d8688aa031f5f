// Stand-in for NetOffice.WordApi and NetOffice.OfficeApi: the window, view and command-bar members 031 sets to embed
// Word. The stand-in shows no window, so these only keep what is set on them, and Word has no command bars here.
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
    public enum WdWindowState { wdWindowStateMaximize = 1 }
    public enum WdPageFit { wdPageFitBestFit = 2 }
    public enum WdViewType { wdPrintView = 3 }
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
        public IEnumerator<CommandBar> GetEnumerator() { yield break; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoBarProtection { msoBarNoChangeVisible = 8 }
}
