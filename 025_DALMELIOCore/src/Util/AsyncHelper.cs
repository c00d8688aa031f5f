using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// Work run on background threads. Wait blocks until all started work has ended (the shell
    /// calls it before closing); RunSync waits for its own work, keeping a UI thread's dispatcher
    /// running meanwhile.
    /// </summary>
    public static class AsyncHelper
    {
        static readonly List<Task> running = new List<Task>();

        static Task Start(Action callback)
        {
            var task = Task.Run(callback);
            lock (running)
            {
                running.RemoveAll(t => t.IsCompleted);
                running.Add(task);
            }
            return task;
        }

        public static void RunAsync(Action callback)
        {
            Start(() =>
            {
                try
                {
                    callback();
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("AsyncHelper.RunAsync:", ex);
                }
            });
        }

        public static void RunSync(Action callback)
        {
            var task = Start(callback);
            if (Dispatcher.FromThread(Thread.CurrentThread) != null && !task.IsCompleted)
            {
                var frame = new DispatcherFrame();
                task.ContinueWith(t => frame.Continue = false);
                Dispatcher.PushFrame(frame);
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>RunSync with the work's estimated time in minutes, as the BQ import calls it; the
        /// estimate only sizes the caller's progress display.</summary>
        public static void RunSync(Action callback, int consumingTime)
        {
            RunSync(callback);
        }

        public static void Wait()
        {
            Task[] tasks;
            lock (running)
                tasks = running.ToArray();
            try
            {
                Task.WaitAll(tasks);
            }
            catch (AggregateException)
            {
            }
        }
    }
}
