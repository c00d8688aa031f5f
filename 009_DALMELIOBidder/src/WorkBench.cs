/*
 * Keeps one static MainWindowPageModel instance that callers share through WorkBench.
 */
namespace DALMELIO.Bidder
{
    class WorkBench
    {
        public static MainWindowPageModel MainWindowModel = new MainWindowPageModel();
    }
}
