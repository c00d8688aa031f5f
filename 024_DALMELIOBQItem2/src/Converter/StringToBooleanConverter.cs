/*
 * Converts a bound value to a Boolean through ToSafeBoolean with false as its fallback argument,
 * and converts back by returning the value's ToString text.
 */
using static DALMELIO.Core.Util.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALMELIO.BQItem2.Converter
{
	public class StringToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToSafeBoolean(false);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString();
		}
	}
}
