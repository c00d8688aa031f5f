using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Runs work on a background thread (its own thread when longRunning). An exception of the work carries a message
    /// for the user: it is logged and shown (ServiceManager.LogAndShow) and ends the task; it is not passed on, so an
    /// awaiting caller (ProgressBarTasker.StartAsync) always reaches its finally.
    /// </summary>
    public static class GTasker
    {
        public static Task Run(Action action, bool longRunning = false)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }, CancellationToken.None, longRunning ? TaskCreationOptions.LongRunning : TaskCreationOptions.None, TaskScheduler.Default);
        }
    }
}
