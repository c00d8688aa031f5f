/*
 * Arranges its children in fixed columns. Rows are filled left to right in child order, and each
 * column stacks at its own running height. MeasureOverride measures every child and reports the
 * tallest column as its height. ArrangeOverride repeats the same row walk, placing each child at
 * the x reached so far in its row and the y its column has reached. ColumnCount is a divisor in
 * both passes, so it must be at least 1 before layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Core.Controls
{
    public class WaterfallPanel : Panel
    {
        /// <summary>
        /// Static, so all panel instances share one height array, and it is resized whenever
        /// ColumnCount changes on any of them; Measure and Arrange keep their own arrays.
        /// </summary>
        public static double[] ColumnHeight;
        public WaterfallPanel()
        {
            ColumnHeight = new double[ColumnCount];
            IsItemsHost = true;
        }
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register("ColumnCount", typeof(int), typeof(WaterfallPanel), new PropertyMetadata(PropertyChanged));
        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }
        public static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ColumnHeight = new double[(int)e.NewValue];
            if (sender == null || e.NewValue == e.OldValue)
                return;
            sender.SetValue(ColumnCountProperty, e.NewValue);
        }

       

        protected override Size MeasureOverride(Size availableSize)
        {
            var ColumnHeight = new double[ColumnCount];
            for (int i = 0; i < ColumnHeight.Count(); i++)
            {
                ColumnHeight[i] = 0;
            }
            // The row count is the ceiling of Children.Count / ColumnCount. For example, 7
            // children in 3 columns give 2 full rows plus 1 for the remainder, 3 in all.
            var RealRowCount = Children.Count / ColumnCount;
            if (Children.Count % ColumnCount > 0)
            {
                RealRowCount++;
            }
            var RealRow = 0;
            var finalSize = new Size(0, 0);
            for (int r = 0; r < RealRowCount; r++)
            {
                // Width is child r's desired width times ColumnCount, so children are treated as
                // equally wide. A finite availableSize.Width replaces it below.
                finalSize.Width = Children[r].DesiredSize.Width * ColumnCount;
                if (r != RealRowCount - 1)
                {
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        Children[ColumnCount * RealRow + c].Measure(availableSize);
                        ColumnHeight[c] += Children[ColumnCount * RealRow + c].DesiredSize.Height;
                    }
                    RealRow++;
                }
                else { 
                    // The last row holds only the remainder. With 7 children and 3 columns, r is 2
                    // and count is 7 - 6 = 1, so only column 0 grows.
                    var count = Children.Count - r * ColumnCount;
                    if (Children.Count <= ColumnCount)
                    {
                        count = Children.Count;
                    }
                    for (int c = 0; c < count; c++)
                    {
                        Children[ColumnCount * RealRow + c].Measure(availableSize);
                        
                        ColumnHeight[c] += Children[ColumnCount * RealRow + c].DesiredSize.Height;
                    }
                }
            }
            // The tallest column gives the height. A finite available size then overrides both
            // dimensions, so whenever the space is bounded the panel asks for all of it.
            finalSize.Height = ColumnHeight.Max();
            finalSize.Width = double.IsPositiveInfinity(availableSize.Width) ? finalSize.Width : availableSize.Width;
            finalSize.Height = double.IsPositiveInfinity(availableSize.Height) ? finalSize.Height : availableSize.Height;
            return finalSize;
        }

        /// <summary>
        /// Starts from a fresh height array, so the column totals of Measure are not carried over.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var ColumnHeight = new double[ColumnCount];
            for (int i = 0; i < ColumnHeight.Count(); i++)
            {
                ColumnHeight[i] = 0;
            }
            var RealRowCount = Children.Count / ColumnCount;
            if (Children.Count % ColumnCount > 0)
            {
                RealRowCount++;
            }
            var RealRow = 0;
            var x = 0.0;
            for (int r = 0; r < RealRowCount; r++)
            {
                finalSize.Width = Children[r].DesiredSize.Width * ColumnCount;
                if (r != RealRowCount - 1)
                {
                    x = 0;
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        // Child c of row r goes at x, the sum of the widths left of it in the row,
                        // and at the height stacked so far in column c. For example, with 100-wide
                        // children the third column starts at x = 200.
                        Children[ColumnCount * r + c].Arrange(new Rect(new Point(x, ColumnHeight[c]), Children[ColumnCount * r + c].DesiredSize));
                        ColumnHeight[c] += Children[ColumnCount * RealRow + c].DesiredSize.Height;
                        x += Children[ColumnCount * r + c].DesiredSize.Width;
                    }
                    RealRow++;
                }
                else
                {
                    x = 0;
                    // Uses the same remainder count as MeasureOverride, so both passes visit the
                    // same children.
                    var count = Children.Count - r * ColumnCount;
                    if (Children.Count <= ColumnCount)
                    {
                        count = Children.Count;
                    }
                    for (int c = 0; c < count; c++)
                    {
                        Children[ColumnCount * ( r) + c].Arrange(new Rect(new Point(x, ColumnHeight[c]), Children[ColumnCount * r + c].DesiredSize));
                        ColumnHeight[c] += Children[ColumnCount * r + c].DesiredSize.Height;
                        x += Children[ColumnCount * r + c].DesiredSize.Width;
                    }
                }
            }
            // Returns the width recomputed during the last row walked rather than the size passed
            // in.
            return finalSize;
        }
    }
}
