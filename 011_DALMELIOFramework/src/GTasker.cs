using System;
using System.Threading.Tasks;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Runs work on a background thread. An exception is logged; with throwError it is also passed on to whoever awaits
    /// the task.
    /// </summary>
    public static class GTasker
    {
        public static Task Run(Action action, bool throwError = false)
        {
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(ex);
                    if (throwError) throw;
                }
            });
        }
    }
}
