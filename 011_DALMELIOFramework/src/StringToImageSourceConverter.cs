namespace DALMELIO.Framework
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string throws here instead of falling back to null.
            var str = (string)value;

            if (string.IsNullOrEmpty(str))
                return null;
            // Only absolute URIs are accepted. A relative path throws UriFormatException.
            return new BitmapImage(new Uri(str, UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
