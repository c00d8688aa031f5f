/*
 * Declares an attached boolean AutoWireViewModel property, false by default, with static get and
 * set accessors. It also provides a helper that sets a view model as a view's DataContext.
 */
using Unity;
namespace DALMELIO.Framework
{
	using System.Windows;

	public static class ViewModelLocator
	{
		public static DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, AutoWireViewModelChanged));

		public static bool GetAutoWireViewModel(DependencyObject obj)
		{
			return (bool) obj.GetValue(AutoWireViewModelProperty);
		}

		public static void SetAutoWireViewModel(DependencyObject obj, bool value)
		{
			obj.SetValue(AutoWireViewModelProperty, value);
		}

		private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Only a FrameworkElement gets its DataContext set. Any other view object is left
		/// unchanged.
		/// </summary>
		private static void Bind(object view, object viewModel)
		{
			System.Windows.FrameworkElement viewAsFrameworkElement = view as System.Windows.FrameworkElement;
			if (viewAsFrameworkElement != null)
			{
				viewAsFrameworkElement.DataContext = viewModel;
			}
		}
	}
}
