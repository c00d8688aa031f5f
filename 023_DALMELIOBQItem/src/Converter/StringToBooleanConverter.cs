/*
 * WPF binding converter that turns a bound value into a boolean with ToSafeBoolean and writes it
 * back as the value's string form.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DALMELIO.BQItem.Converter
{
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToSafeBoolean();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }
    }
}
