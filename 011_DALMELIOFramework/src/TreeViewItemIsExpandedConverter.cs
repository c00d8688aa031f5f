/*
 * Binding converter that gives true only for a TreeViewItem whose GetDepth value is 0 or less;
 * deeper items and other values give false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IValueConverter = System.Windows.Data.IValueConverter;


namespace DALMELIO.Framework {
    public class TreeViewItemIsExpandedConverter : IValueConverter {
 

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var treeviewItem = value as TreeViewItem;
            if (treeviewItem == null)
                return false;  //treeview item 
            if (treeviewItem.GetDepth() > 0) {
                return false;
            }
            return true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The binding is one-way only: returning UnsetValue leaves the source unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}
