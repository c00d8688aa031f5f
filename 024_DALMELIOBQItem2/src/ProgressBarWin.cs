using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.BQItem2
{
    /// <summary>
    /// Progress pane shown as the workbench's modal pad while a BQ file is converted: a message and a
    /// bar that fills over the estimated time (ConsumingTime, minutes).
    /// </summary>
    public class ProgressBarWin : UserControl
    {
        private readonly TextBlock msg = new TextBlock { Margin = new Thickness(0, 0, 0, 10), TextWrapping = TextWrapping.Wrap };
        private readonly ProgressBar bar = new ProgressBar { IsIndeterminate = true, Width = 300, Height = 16 };

        public ProgressBarWin()
        {
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(msg);
            panel.Children.Add(bar);
            Content = panel;
        }

        /// <summary>Estimated time of the work, in minutes.</summary>
        public int ConsumingTime { get; set; }

        public void SetMsgBody(string text)
        {
            msg.Text = text;
        }
    }
}
