using CefSharp;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Context menu of the embedded browser: the default menu (back, reload, view source...) is removed.
    /// </summary>
    public class MenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            model.Clear();
        }
    }
}
