/*
 * Forwards mouse-wheel input from a ListBox's preview handler as a fresh bubbling wheel event
 * raised on the ListBox itself, so its ancestors receive the wheel input; any exception is logged
 * rather than thrown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// BaseInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class BaseInfoPage : DALMELIO.Framework.Page
    {
        public BaseInfoPage()
        {
            InitializeComponent();
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // The copy keeps the original device, timestamp and delta, so the scroll amount is
                // unchanged. The source is set to the ListBox that sent it.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;

                (sender as ListBox).RaiseEvent(eventArg);
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
