using System;
using System.ComponentModel;
using System.Threading;

namespace DALMELIO.Framework
{
    /// <summary>
    /// A fixed ring of BackgroundWorkers for AsyncHelper. Each running work registers its thread; waiting for a worker
    /// (pumping the UI dispatcher when pumpUi) stops after WaitTimeoutInMilliSeconds, aborts the worker's thread and
    /// throws BgHelperTimeoutException.
    /// </summary>
    public class BgHelper
    {
        readonly BackgroundWorker[] workers;
        readonly Thread[] threads;
        readonly bool pumpUi;
        readonly object locker = new object();
        int next = -1;

        public int WaitTimeoutInMilliSeconds { get; private set; } = 30000;

        public BgHelper(int workerCount, bool pumpUi)
        {
            workers = new BackgroundWorker[Math.Max(1, workerCount)];
            threads = new Thread[workers.Length];
            this.pumpUi = pumpUi;
        }

        public void SetTimeout_Seconds(int seconds)
        {
            WaitTimeoutInMilliSeconds = seconds * 1000;
        }

        /// <summary>
        /// A fresh worker in the next slot of the ring (the slot's previous worker is left to finish).
        /// </summary>
        public BackgroundWorker GetNextWorker()
        {
            lock (locker)
            {
                next = (next + 1) % workers.Length;
                workers[next] = new BackgroundWorker();
                return workers[next];
            }
        }

        /// <summary>
        /// Registers the thread running a work; returns its slot for ResetWorkerThread.
        /// </summary>
        public int AddWorkerThread(Thread thread)
        {
            lock (locker)
            {
                for (int i = 0; i < threads.Length; i++)
                {
                    if (threads[i] == null)
                    {
                        threads[i] = thread;
                        return i;
                    }
                }
                return -1;
            }
        }

        public void ResetWorkerThread(int index)
        {
            lock (locker)
            {
                if (index >= 0 && index < threads.Length) threads[index] = null;
            }
        }

        public void WaitForWorker(BackgroundWorker worker)
        {
            Wait(() => worker.IsBusy);
        }

        public void WaitForWorkers()
        {
            Wait(() =>
            {
                lock (locker)
                {
                    foreach (var w in workers)
                        if (w != null && w.IsBusy) return true;
                    return false;
                }
            });
        }

        void Wait(Func<bool> busy)
        {
            var end = DateTime.Now.AddMilliseconds(WaitTimeoutInMilliSeconds);
            while (busy())
            {
                if (DateTime.Now > end)
                {
                    lock (locker)
                    {
                        for (int i = 0; i < threads.Length; i++)
                        {
                            if (threads[i] == null) continue;
                            try { threads[i].Abort(); } catch { }
                            threads[i] = null;
                        }
                    }
                    throw new BgHelperTimeoutException(string.Format("后台任务超过{0}秒未完成", WaitTimeoutInMilliSeconds / 1000));
                }
                if (pumpUi) DispatcherHelper.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
