/*
 * A user control that shows a warning message and dismisses itself after three seconds. On each
 * Loaded it replaces any running timer with a new three-second DispatcherTimer. The first tick
 * stops that timer and clears the shared MessageBoxPad slot if this control still occupies it, as
 * a touch also does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALMELIO.Core.Controls.MessageBox
{
    /// <summary>
    /// Warning.xaml 的交互逻辑
    /// </summary>
    public partial class Warning : UserControl
    {
        MessageModel mode;
        public Warning(string message)
        {

            InitializeComponent();

            mode = new MessageModel(message);
            this.DataContext = mode;
        }
        public class MessageModel
        {
            public MessageModel(string info)
            {
                Message = info;
            }

            public string Message { get; set; }
        }

        DispatcherTimer dTimer;
        private void UserControl_TouchDown(object sender, TouchEventArgs e)
        {
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree, so the
            // previous timer is stopped to keep two countdowns from running.
            if (dTimer != null)
            {
                dTimer.Stop();
            }
            dTimer = new DispatcherTimer();
            dTimer.Interval = new TimeSpan(0, 0, 3);
            dTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            if (GEB7ServiceManager.WorkBenchService.MessageBoxPad == this)
            {
                GEB7ServiceManager.WorkBenchService.MessageBoxPad = null;
            }
        }

    }
}
