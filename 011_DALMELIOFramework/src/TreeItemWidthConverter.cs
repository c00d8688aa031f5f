/*
 * Binding converter that turns a TreeViewItem into a width, taking Length off Max for each
 * GetDepth level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace DALMELIO.Framework {
    public class TreeItemWidthConverter : IValueConverter {
        public double Max { get; set; }
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var treeviewItem = value as TreeViewItem;
            double width = this.Max;
            if (treeviewItem != null && treeviewItem.GetDepth() > 0)
                width = this.Max - this.Length * treeviewItem.GetDepth();
            // For example, Max 200, Length 16 and depth 3 give 152, while depth 13 would give -8,
            // which is clamped to 0. Values that are not TreeViewItems get Max.
            return width < 0 ? 0 : width;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
