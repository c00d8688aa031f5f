/*
 * Runs a caller-supplied action off the UI thread once the control loads, then hides the work
 * bench's message pad by setting MessageBoxPadVisible to false.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System;

using DALMELIO.Core.Util;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        Action action;

        string msg;
        public Loading(Action callback, string msg)
        {
            InitializeComponent();
            action = callback;
            this.msg = msg;
        }
        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {


        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AsyncHelper.RunAsync(() => {
                // Delegate.BeginInvoke runs the action on a thread-pool thread and calls
                // OnComplate after it returns.
                action.BeginInvoke(OnComplate, null);
            });
        }

        /// <summary>
        /// Runs on the worker thread that executed the action, not on the UI thread.
        /// </summary>
        private void OnComplate(IAsyncResult ar)
        {
            GEB7ServiceManager.WorkBenchService.MessageBoxPadVisible = false;
        }

    }
}
