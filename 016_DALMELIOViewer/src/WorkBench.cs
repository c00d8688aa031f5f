/*
 * Exposes one shared main-window model, created when the type initializes.
 */
namespace DALMELIO.Viewer
{
    internal class WorkBench
    {
        public static MainWindowPageModel MainWindowModel = new MainWindowPageModel();
    }
}
