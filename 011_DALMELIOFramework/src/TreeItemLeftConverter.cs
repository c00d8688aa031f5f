/*
 * Binding converter that turns a TreeViewItem into a left offset: Left plus Length times the
 * item's GetDepth value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace DALMELIO.Framework {
    public class TreeItemLeftConverter : IValueConverter {
        public double Left { get; set; }
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var treeviewItem = value as TreeViewItem;
            if (treeviewItem == null || treeviewItem.GetDepth() <= 0)
                return this.Left;  //treeview item 
            // For example, Left 4, Length 16 and depth 2 give 36. A non-TreeViewItem value, or a
            // depth of 0 or less, gives just Left.
            return this.Left + this.Length * treeviewItem.GetDepth();
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
