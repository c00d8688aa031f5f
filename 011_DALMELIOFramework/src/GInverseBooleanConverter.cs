/*
 * Negates a bool in both directions, so a binding can show the opposite of a boolean property:
 * true becomes false on the way in and back again on the way out.
 */
using System;
using System.Windows.Data;

namespace DALMELIO.Framework
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class GInverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Convert checks the target type. Both directions cast value straight to bool, so
            // a null or non-bool value makes the cast throw.
            if (targetType != typeof(bool)) throw new InvalidOperationException("The target must be a boolean");

            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return !(bool) value;
        }

        #endregion
    }
}
