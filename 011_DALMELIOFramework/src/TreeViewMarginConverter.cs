/*
 * Binding converter that turns a TreeViewItem into a left margin of Length for each GetDepth
 * level, and zero for other values or a depth of 0 or less.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IValueConverter = System.Windows.Data.IValueConverter;


namespace DALMELIO.Framework {
    public class TreeViewMarginConverter : IValueConverter {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var treeviewItem = value as TreeViewItem;
            if (treeviewItem == null || treeviewItem.GetDepth() <= 0)
                return new Thickness(0);  //treeview item 
            // For example, Length 19 and depth 2 give Thickness(38,0,0,0), with top, right and
            // bottom always 0.
            return new Thickness(this.Length * treeviewItem.GetDepth(), 0, 0, 0);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
