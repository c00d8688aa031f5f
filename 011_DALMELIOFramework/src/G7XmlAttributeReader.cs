/*
 * Performs a g7bool to bool binding conversion. Convert unwraps a g7bool, and a null source
 * becomes false. ConvertBack wraps a bool into a g7bool. Any other value type, or a target type
 * other than g7bool, throws InvalidOperationException.
 */
using System;
using System.Windows.Data;

namespace DALMELIO.Framework {
    [ValueConversion(typeof(bool), typeof(bool))]
    public class G7XmlAttributeReader : IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture) {
            if (value == null) return false;
            if (!(value is g7bool)) throw new InvalidOperationException("The value must be a g7bool");
            var re = (bool) (value as g7bool);
            return re;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture) {
            if (targetType != typeof(g7bool)) throw new InvalidOperationException("The target must be a g7bool");
            // Null is returned only after the target type has passed the g7bool check.
            if (value == null) return null;
            if (!(value is bool)) throw new InvalidOperationException("The value must be a bool");
            var convertedValue = (g7bool) (bool) value;
            return convertedValue;
        }

        #endregion
    }
}
