/*
 * Finds WPF windows and ancestor elements: GetTopWindow maps the foreground window handle back to
 * a WPF Window, falling back to the application's main window, and GetParentObject walks up the
 * visual tree to the nearest ancestor of a requested type and name.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace DALMELIO.Core.Util
{
    public static class ControlHelper
    {
        //获取当前激活的最顶层窗口句柄
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        private static Window GetWindowFromHwnd(IntPtr hwnd)
        {
            var source = HwndSource.FromHwnd(hwnd);
            return source == null ? null : source.RootVisual as Window;
        }

        //获取当前激活的最顶层窗口
        public static Window GetTopWindow()
        {
            IntPtr activeHandle = GetForegroundWindow();//得到激活窗口的句柄
            if (activeHandle == IntPtr.Zero)
                return Application.Current.MainWindow;
            // HwndSource.FromHwnd gives null when the foreground window is not a WPF window of
            // this process, and the root visual may not be a Window; both cases fall back to
            // MainWindow.
            return GetWindowFromHwnd(activeHandle) ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// 通过递归从当前控件获得父类的对象
        /// </summary>
        /// <typeparam name="T">返回指定类型</typeparam>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // The search starts at obj's parent, so obj itself is never returned; a null or empty
            // name accepts the first ancestor of type T, and null means none matched.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
