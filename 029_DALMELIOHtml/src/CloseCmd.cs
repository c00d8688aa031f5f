/*
 * Shuts down the Chromium runtime after turning off CefSharp's WCF setting.
 */
namespace DALMELIO.Html
{
    public class CloseCmd :DALMELIO.Core.Command.CommonCommand
    {
        public override void Run()
        {
            CefSharp.CefSharpSettings.WcfEnabled = false;
            CefSharp.Cef.Shutdown();
        }
    }
}
