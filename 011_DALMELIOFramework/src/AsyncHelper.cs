/*
 * Runs callbacks on background workers drawn from one shared BgHelper. RunAsync starts the work
 * and returns at once. Both RunSync overloads start it the same way and then call WaitForWorker on
 * that same worker, and Wait calls WaitForWorkers on the whole helper. Each job registers its
 * thread with AddWorkerThread before the callback and passes the returned index to
 * ResetWorkerThread after it, so the helper holds that thread only around the callback.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;

namespace DALMELIO.Framework
{
    public static class AsyncHelper
    {

        /// <summary>
        /// Every method here uses this one helper, so all jobs, all waits and the timeout that
        /// RunSync raises go through the same instance.
        /// </summary>
        private static BgHelper _workersHelper = new BgHelper(10, true);


        /// <summary>
        /// 停用长操作等候框。
        /// </summary>
        public static bool DisabledWaittingBox=false;

        public static void Wait()
        {
            _workersHelper.WaitForWorkers();
        }


        public static void RunAsync(Action callback)
        {
            try
            {
                BackgroundWorker worker = _workersHelper.GetNextWorker();

                worker.DoWork += (send, e) =>
                {
                    int workIndex = _workersHelper.AddWorkerThread(
                        Thread.CurrentThread);

                    callback();
  
                    _workersHelper.ResetWorkerThread(workIndex);
                };
                worker.RunWorkerAsync();
            }
            finally
            {
            }
        }
        public static void RunSync(Action callback,int costTime)
        {
            try
            {
                BackgroundWorker worker = _workersHelper.GetNextWorker();
                // The timeout is compared in whole seconds by integer division. With 30000 ms and
                // costTime 60, 30 < 60, so the timeout becomes 120 s. A costTime at or below the
                // current seconds leaves it unchanged.
                if(_workersHelper.WaitTimeoutInMilliSeconds/1000  < costTime)
                {
                    _workersHelper.SetTimeout_Seconds(costTime * 2);
                }
                worker.DoWork += (send, e) =>
                {
                    int workIndex = _workersHelper.AddWorkerThread(
                        Thread.CurrentThread);

                    callback();

                    _workersHelper.ResetWorkerThread(workIndex);
                };
                worker.WorkerReportsProgress = true;
                worker.RunWorkerAsync();
                _workersHelper.WaitForWorker(worker);
            }
            finally
            {
            }
        }

        public  static void RunSync(Action callback)
        {
            try
            {
                BackgroundWorker worker = _workersHelper.GetNextWorker();
                worker.DoWork += (send, e) =>
                {
                    int workIndex = _workersHelper.AddWorkerThread(
                        Thread.CurrentThread);

                    callback();  

                    _workersHelper.ResetWorkerThread(workIndex);
                };
                worker.RunWorkerAsync();
                _workersHelper.WaitForWorker(worker);
            }
            finally
            {
            }
        }

    }
}
