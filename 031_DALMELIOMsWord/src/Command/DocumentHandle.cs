extern alias fw;
using System;
using System.IO;
using System.Windows.Controls;
using DALMELIO.Core.Documents;
using DALMELIO.MsWord.Word;
using WindowsHelper = fw::DALMELIO.Framework.WindowsHelper;

namespace DALMELIO.MsWord.Command;

/// <summary>
/// Word/WPS 文档接口封装: the document is opened by WordHandle in a Word/WPS process and its window is
/// put into the WordOcx of the MsWord view.
/// </summary>
public class DocumentHandle : IDocumentHandler
{
    private readonly MsWord viewer = new MsWord();
    private readonly WordHandle handle = new WordHandle();
    private NetOffice.WordApi.Application app;

    public bool Load(Options opt)
    {
        // One Word/WPS application is kept per handle and reused by later Loads.
        if (app == null)
        {
            app = new NetOffice.WordApi.Application();
        }
        handle.Open(opt.FileName, app.Documents, opt.model);
        // The window is embedded only when WordHandle found one. Otherwise the document is open
        // but not placed in the viewer.
        if (handle._appWnd != IntPtr.Zero)
        {
            WindowsHelper.SetParent(handle._appWnd, viewer.Model.Word.Handle);
            WindowsHelper.MoveWindow(handle._appWnd, 0, 0, viewer.Model.Word.Width, viewer.Model.Word.Height, true);
            // The application is made visible only after its window is parented and sized inside
            // the WordOcx.
            app.Visible = true;
        }
        if (!string.IsNullOrEmpty(opt.Bookmark))
        {
            handle.Goto(opt.Bookmark);
        }
        return true;
    }

    public bool ReLoad()
    {
        return true;
    }

    public bool SaveAs(string dest)
    {
        // Only a .pdf extension (any case) gives a PDF. Every other extension is saved as
        // DocType.WpsOffice.
        var type = string.Equals(Path.GetExtension(dest), ".pdf", StringComparison.OrdinalIgnoreCase) ? DocType.Pdf : DocType.WpsOffice;
        return handle.SaveAs(dest, type);
    }

    public bool Save()
    {
        // With no open document this does nothing and still reports success.
        handle._doc?.Save();
        return true;
    }

    public bool Close()
    {
        handle.CloseDocAndProcess();
        return true;
    }

    public bool Print()
    {
        if (handle._doc == null)
        {
            return false;
        }
        handle._doc.PrintOut();
        return true;
    }

    public bool GoTo(object dest)
    {
        handle.Goto(dest);
        return true;
    }

    public bool GoToPage(int page)
    {
        viewer.Model.Word.Goto(page);
        return true;
    }

    public bool ChangeViewerState(ViewerState state)
    {
        return true;
    }

    public int GetSealCount()
    {
        return 0;
    }

    public UserControl GetViewer()
    {
        return viewer;
    }
}
