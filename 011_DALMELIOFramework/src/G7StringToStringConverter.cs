/*
 * Converts between g7string and string for WPF bindings. Convert unwraps a g7string through its
 * conversion to string, and ConvertBack builds a new instance of the binding's target type from
 * the edited string. Null passes through unchanged in both directions.
 */
using System;
using System.Windows.Data;

namespace DALMELIO.Framework {
    [ValueConversion(typeof(bool), typeof(bool))]
    public class G7StringToStringConverter : IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture) {
            if (value == null) return null;
            if (!(value is g7string)) throw new InvalidOperationException("The value must be a g7string");
            var re = (string) (value as g7string);
            return re;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture) {
            if (value == null) return null;
            if (!(value is string)) throw new InvalidOperationException("The value must be a string");
            // The target type is created by reflection through a constructor that takes one
            // string. A target type without such a constructor makes Activator throw
            // MissingMethodException.
            var g7StringValue = Activator.CreateInstance(targetType, new object[] {value as string});
            return g7StringValue;
        }

        #endregion
    }
}
