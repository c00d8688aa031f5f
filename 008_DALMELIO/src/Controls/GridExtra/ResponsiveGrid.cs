using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Controls.GridExtra
{
    /// <summary>
    /// Grid that places its children left to right in MaxDivision equal columns, wrapping to a new row when a row is full.
    /// </summary>
    public class ResponsiveGrid : Grid
    {
        public static readonly DependencyProperty MaxDivisionProperty =
            DependencyProperty.Register("MaxDivision", typeof(int), typeof(ResponsiveGrid),
                new FrameworkPropertyMetadata(2, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public int MaxDivision
        {
            get { return (int)GetValue(MaxDivisionProperty); }
            set { SetValue(MaxDivisionProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            int columns = Math.Max(1, MaxDivision);
            int rows = (InternalChildren.Count + columns - 1) / columns;
            if (ColumnDefinitions.Count != columns)
            {
                ColumnDefinitions.Clear();
                for (int i = 0; i < columns; i++) ColumnDefinitions.Add(new ColumnDefinition());
            }
            if (RowDefinitions.Count != rows)
            {
                RowDefinitions.Clear();
                for (int i = 0; i < rows; i++) RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                SetRow(InternalChildren[i], i / columns);
                SetColumn(InternalChildren[i], i % columns);
            }
            return base.MeasureOverride(constraint);
        }
    }
}
