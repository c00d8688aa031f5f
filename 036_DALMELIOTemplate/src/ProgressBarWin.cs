using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DALMELIO.Template
{
    /// <summary>
    /// Progress pane shown as the workbench's modal pad while a chapter file is imported: Start
    /// queues the work to run once the pane is shown, SetProssBar moves the bar (0-100).
    /// </summary>
    public class ProgressBarWin : UserControl
    {
        private readonly ProgressBar bar = new ProgressBar { Width = 300, Height = 16, Minimum = 0, Maximum = 100 };
        private Action work;

        /// <param name="consumingTime">estimated time of the work, in seconds (the bar shows SetProssBar's steps instead)</param>
        public ProgressBarWin(int consumingTime)
        {
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(new TextBlock { Text = "正在处理文件，请稍候……", Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(bar);
            Content = panel;
            Loaded += (s, e) =>
            {
                var w = work;
                work = null;
                if (w != null) Dispatcher.BeginInvoke(w, DispatcherPriority.Background);
            };
        }

        public void Start(Action action)
        {
            work = action;
        }

        public void SetProssBar(int value)
        {
            bar.Value = value;
        }
    }
}
