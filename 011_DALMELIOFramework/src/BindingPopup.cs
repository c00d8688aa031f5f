/*
 * Popup that keeps its place beside a moving host window. Once loaded, it walks up the visual
 * parents to the enclosing Window and re-positions itself whenever that window moves or resizes.
 * When opened, it reads the native rectangle of its own window and re-applies it through
 * SetWindowPos, also setting the size when both Width and Height are given.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace DALMELIO.Framework
{
    public class BindingPopup : Popup
    {
        public BindingPopup()
            : base()
        {
            this.Loaded += new RoutedEventHandler(pup_Loaded);
        }

        private void pup_Loaded(object sender, RoutedEventArgs e)
        {
            Popup pup = sender as Popup;
            DependencyObject curVisual = VisualTreeHelper.GetParent(pup);
            // The walk ends at the visual root or after 1000 steps, so a popup that is not under a
            // Window subscribes to nothing.
            for (int i = 0; i < 1000 && curVisual != null; i++)
            {
                curVisual = VisualTreeHelper.GetParent(curVisual);
                if (curVisual != null && curVisual is Window)
                {
                    break;
                }
            }
            Window win = curVisual as Window;
            if (win != null)
            {
                // Removing each handler before adding it keeps one subscription per window even
                // when Loaded fires more than once.
                win.LocationChanged -= PositionChanged;
                win.LocationChanged += PositionChanged;
                win.SizeChanged -= PositionChanged;
                win.SizeChanged += PositionChanged;
            }
        }

        private void PositionChanged(object sender, EventArgs e)
        {
            // UpdatePosition is not public on Popup, so it is reached by reflection, and it is
            // invoked only while the popup is open.
            MethodInfo method = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
            if (IsOpen)
            {
                method.Invoke(this, null);
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // The popup content is hosted in its own HWND, found through the presentation source
            // of Child, so Child must already be set when the popup opens.
            IntPtr hwnd = ((HwndSource)PresentationSource.FromVisual(this.Child)).Handle;
            NativeMethods.RECT winRect = new NativeMethods.RECT();
            if (NativeMethods.GetWindowRect(hwnd, ref winRect))
            {
                // -2 is passed as the insert-after handle, and the window is resized to this
                // popup's Width and Height when both are set.
                if (double.IsNaN(this.Width) || double.IsNaN(this.Height))
                {
                    // 0x0001 (SWP_NOSIZE) keeps the current size.
                    NativeMethods.SetWindowPos(hwnd, -2, winRect.Left, winRect.Top, 0, 0, 0x0001);
                }
                else
                {
                    NativeMethods.SetWindowPos(hwnd, -2, winRect.Left, winRect.Top, (int)this.Width, (int)this.Height, 0);
                }
            }
        }
    }
}
