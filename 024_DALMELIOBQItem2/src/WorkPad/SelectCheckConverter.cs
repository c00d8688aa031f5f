/*
 * Maps a string to a checked state using a parameter of two ';'-separated options: the first means
 * true, the second false, and anything else gives null. With parameter "Yes;No", "No" converts to
 * false, and false converts back to "No".
 */
using System;
using System.Windows.Data;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.BQItem2.WorkPad
{
	public class SelectCheckConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty values convert to null before the parameter is split.
            if (String.IsNullOrEmpty(value.ToSafeString()))
            {
                return null;
            }
            String context = value.ToSafeString();

            // values[1] is read only when the first option does not match, and it needs the
            // parameter to have both parts.
            var values = parameter.ToSafeString().Split(';');
            if (context.Equals(values[0]))
            {
                return true;
            }
            if (context.Equals(values[1]))
            {
                return false;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // Any value that is not false maps back to the first option; a null value gives null.
            Boolean optionStatus = (Boolean)value.ToSafeBoolean();
            var values = parameter.ToSafeString().Split(';');
            if (optionStatus == false)
            {
                return values[1];
            }
                
            return values[0];
        }
    }
}
