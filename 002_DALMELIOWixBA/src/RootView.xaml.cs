/*
 * The main installer window. It takes a RootViewModel as its DataContext, closes the engine's
 * splash screen once loaded, and shuts down the WPF dispatcher once closed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DALMELIO.WixBA
{
    /// <summary>
    /// Interaction logic for RootView.xaml
    /// </summary>
    public partial class RootView : Window
    {
        public RootView(RootViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.Loaded += (object sender, RoutedEventArgs e) =>
            {
                WixBA.Model.Engine.CloseSplashScreen();
            };

            this.Closed += (object sender, EventArgs e) =>
            {
                // Ends the dispatcher's message loop, so the thread running this window can finish
                // once the window is gone.
                this.Dispatcher.InvokeShutdown();
            };
            InitializeComponent();
            // EnsureHandle creates the native window before it is shown, so the view model gets a
            // usable handle straight away.
            viewModel.ViewWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
        }

        /// <summary>
        /// Support dragging the window by its background.
        /// </summary>
        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler's event guarantees.
            DragMove();
        }

    }
}
