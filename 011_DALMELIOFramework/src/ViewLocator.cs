/*
 * Connects a page model to its view: ViewLocationProvider resolves the view and calls Bind with
 * it.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Windows;

    public static class ViewLocator
    {
        public static object AutoWireViewModel(PageModelBase d)
        {
            return DALMELIO.Framework.ViewLocationProvider.AutoWireViewModelChanged(d, new Action<object, PageModelBase>(ViewLocator.Bind));
        }

        /// <summary>
        /// A view that is not a FrameworkElement gets no DataContext, and IsBinded stays unchanged.
        /// UpdateLayout runs a layout pass right after the context is set.
        /// </summary>
        private static void Bind(object view, PageModelBase viewModel)
        {
            FrameworkElement frameworkElement = view as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.DataContext = viewModel;
                frameworkElement.UpdateLayout();
                viewModel.IsBinded = true;
            }
        }
    }
}
