/*
 * Runs UI work on the WPF dispatcher: DoEvents lets pending dispatcher work run before it returns,
 * and Invoke runs a callback on the application's dispatcher thread.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;

namespace DALMELIO.Framework
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// 立即刷新界面UI
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame dispatcherFrame = new DispatcherFrame();
            // ExitFrames is queued at Background priority, so pending work of higher priority,
            // such as rendering and input, runs inside the nested frame first. ExitFrames then
            // clears Continue and PushFrame returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), dispatcherFrame);
            try
            {
                Dispatcher.PushFrame(dispatcherFrame);
            }
            catch (InvalidOperationException)
            {
            }
        }

        private static Object ExitFrames(Object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
        
        /// <summary>
        /// UI线程执行
        /// </summary>
        /// <param name="callback"></param>
        public static void Invoke(Action callback)
        {
            // Blocks the caller until the callback has finished on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(callback);
        }
    }
}
