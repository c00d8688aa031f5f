/*
 * One-way WPF binding converter. The parameter 0, 1 or 2 selects a panel width, a tree-grid width
 * or a tree-grid visibility, chosen by whether the bound list has more than five items. Any other
 * parameter returns the value if it is a bool, otherwise false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Collections;

namespace DALMELIO.BidViewer
{
    public class DataValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value returns null before the parameter is read, so the null branches inside
            // the switch are not reached.
            if (value == null)
            {
                return null;
            }
            bool result = false;
            if (value is bool)
            {
                result = (bool)value;
            }

            int i;
            // Example: parameter "1" with a six-item list gives 135, and with five items gives 35.
            // For parameters 0 to 2 the value must implement IList, or the cast throws
            // InvalidCastException.
            if (parameter != null && int.TryParse(parameter.ToString(), out i))
            {
                switch (i)
                {
                    case 0://PanelWidth
                        if (value == null)
                        {
                            return 23;
                        }
                        else
                        {
                            return ((IList)value).Count > 5 ? 123 : 23;
                        }
                    case 1://TreeGridWidth
                        if (value == null)
                        {
                            return 35;
                        }
                        else
                        {
                            return ((IList)value).Count > 5 ? 135 : 35;
                        }
                    case 2://TreeGridVisible
                        if (value == null)
                        {
                            return Visibility.Collapsed;
                        }
                        else
                        {
                            return ((IList)value).Count > 5 ? Visibility.Visible : Visibility.Collapsed;
                        }
                }
            }
            return result;

        }

        /// <summary>
        /// Only source-to-target conversion is supported; a two-way binding that writes back
        /// throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
