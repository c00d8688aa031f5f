/*
 * Converter for long text. Convert passes the string to WrappingOver with 80, and ConvertBack
 * strips every "\r\n" pair so edited text goes back to the source without those line breaks.
 */
using System;
using System.Windows.Data;

namespace DALMELIO.Framework
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class TextWrappingConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as string).WrappingOver(80);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or non-string value becomes null here.
            return (value as string)?.Replace("\r\n", "");
        }

        #endregion
    }
}
