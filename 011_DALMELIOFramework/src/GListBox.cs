using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DALMELIO.Framework {
  /// <summary>
  /// List box with a red border whenever ErrorMsg is non-empty, and a transparent border otherwise.
  /// </summary>
  public class GListBox : ListBox {
    public static readonly DependencyProperty ErrorMsgProperty =
   DependencyProperty.Register("ErrorMsg",
     typeof(string), typeof(GListBox), new PropertyMetadata("", OnErrorMsgChanged));

    public string ErrorMsg {
      get { return (string)this.GetValue(ErrorMsgProperty); }
      set { this.SetValue(ErrorMsgProperty, value); }
    }

    private static void OnErrorMsgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      try {
        var sb = d as GListBox;
        sb.BorderBrush = string.IsNullOrEmpty(e.NewValue.ToSafeString()) ? Brushes.Transparent : Brushes.Red;
      } catch (Exception ex) {
        ServiceManager.LogError(ex);
      }
    }
    public GListBox() {
      this.BorderBrush = Brushes.Transparent;
      this.BorderThickness = new Thickness(1, 1, 1, 1);
      this.PreviewMouseWheel += _ListBox_PreviewMouseWheel;
      this.Loaded += new RoutedEventHandler(GListBox_Loaded);
      this.Focusable = false;
    }

    /// <summary>
    /// Selecting index 0 and then -1 leaves nothing highlighted once the list has loaded.
    /// </summary>
    private void GListBox_Loaded(object sender, RoutedEventArgs e) {
      //listbox选中项
      if (this.ItemsSource != null)
        this.SelectedIndex = 0;
      
      //清除选中项的高亮
      this.SelectedIndex = -1;
    }
    // 由listBox区域触发 滚动事件 通过获取当前时间本源 构造  滚动事件 并
    // 通过listbox调用RaiseEvent()方法 传入构造的滚动事件 获取scrollviewer滚动方法。
    private void _ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
      try {
        // The copy is raised on the list box with the sender as its source, so it bubbles to the
        // outer container. The original event is marked handled, so the list itself does not scroll.
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) {
          RoutedEvent = MouseWheelEvent, Source = sender,
        };
        e.Handled = true;
        (sender as ListBox).RaiseEvent(eventArg);
      } catch (Exception ex) {
        ServiceManager.LoggerFacade.Error(ex);
      }
    }
  }
}
