/*
 * Binds a radio button to a shared value: the button is checked when the value's text equals the
 * first element of the parameter array, and checking it writes that text back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DALMELIO.Core.Converters
{
	public class RadioToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter == null || value == null)
			{
				return false;
			}
			else
				return value.ToString().Equals(((object[])parameter)[0].ToString()) ? true : false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unchecking returns Binding.DoNothing, so the bound value is left alone.
			if ((bool)value == true)
			{
				return ((object[])parameter)[0].ToString();
			}
			else
				return Binding.DoNothing;

		}
	}
}
