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
            var uri = new Uri(str, UriKind.Absolute);
            // An icon file that is not there (the toolbar's Images\tools\... beside the program) shows no image:
            // the binding engine does not catch a converter's exception, and it would end the program.
            try { return new BitmapImage(uri); }
            catch (Exception e) when (e is System.IO.IOException || e is System.Net.WebException) { return null; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
