/*
 * Binding converter that collapses an element when its bound value gives empty text and shows it
 * otherwise.
 */
using System;
using System.Windows;
using Binding = System.Windows.Data.Binding;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace DALMELIO.Framework {
    public class NullVisibilityConverter : IValueConverter {
        //  <Label ToolTip="Length"  Content="{Binding Length,Converter={StaticResource NullToVisibility}}"/>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Collapsed takes the element out of layout, whereas Hidden would keep its space.
            return string.IsNullOrEmpty(value.ToSafeString()) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only one-way bindings can use this converter, because writing a value back throws.
            throw new NotSupportedException();
        }
    }
}
