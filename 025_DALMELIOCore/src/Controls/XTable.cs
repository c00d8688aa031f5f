using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALMELIO.Core.Controls
{
    /// <summary>The columns of an XTable.</summary>
    public class ColumnCollection : ObservableCollection<XTableColumn>
    {
    }

    /// <summary>
    /// One column of an XTable: its header object, width, cell template and the binding that
    /// gives each row's cell content.
    /// </summary>
    public class XTableColumn
    {
        public object Header { get; set; }
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
        public DataTemplate ContentTemplate { get; set; }
        public Binding Binding { get; set; }
        public bool IsVisibleHeaderCell { get; set; } = true;
        public List<string> CellEnums { get; set; }
        public bool IsTransitive { get; set; }
        public bool IsGrouped { get; set; }
    }

    /// <summary>One data row of an XTable.</summary>
    public class XTableRow
    {
        public object Item { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>A value shown as it is, e.g. a fixed column header.</summary>
    public class ValueHolder<T>
    {
        public ValueHolder(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }

    /// <summary>
    /// A grid table: row 0 holds the column headers, row N the cells of item N-1 (XTableCell, each
    /// bound through its column's Binding with the item as data context and shown with the
    /// column's ContentTemplate). An item that is an IItemObject decides each cell's column span and
    /// visibility. Create rebuilds the grid; it runs when Columns or ItemsSource change.
    /// </summary>
    public class XTable : Control
    {
        /// <summary>
        /// Columns and ItemsSource share OnSourceChanged, so replacing either rebuilds the grid.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            "Columns", typeof(ColumnCollection), typeof(XTable), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XTable), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// No change callback: a new value only reaches cells placed by the next Create.
        /// </summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty = DependencyProperty.Register(
            "GridLinesVisibility", typeof(XTableGridLinesVisibility), typeof(XTable), new PropertyMetadata(XTableGridLinesVisibility.All));

        Grid _grid;

        public XTable()
        {
            // A bare Grid named PART_Grid. A replacement template without a Grid of that name
            // leaves _grid null, and Create then only fills Rows.
            var template = new ControlTemplate(typeof(XTable));
            var grid = new FrameworkElementFactory(typeof(Grid), "PART_Grid");
            template.VisualTree = grid;
            Template = template;
            // Rows is non-null before the template is applied.
            Rows = new List<XTableRow>();
        }

        public ColumnCollection Columns
        {
            get { return (ColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public XTableGridLinesVisibility GridLinesVisibility
        {
            get { return (XTableGridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

        /// <summary>The data rows, in item order.</summary>
        public List<XTableRow> Rows { get; private set; }

        /// <summary>The selected grid row: 0 is the header row, N is Rows[N - 1].</summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Moves the CollectionChanged handler from the old list to the new one. Columns is an
        /// ObservableCollection too, so adding a column also rebuilds. An old list left subscribed
        /// would keep the table alive and keep rebuilding it.
        /// </summary>
        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var table = (XTable)d;
            var oldList = e.OldValue as INotifyCollectionChanged;
            if (oldList != null)
                oldList.CollectionChanged -= table.OnCollectionChanged;
            var newList = e.NewValue as INotifyCollectionChanged;
            if (newList != null)
                newList.CollectionChanged += table.OnCollectionChanged;
            table.Create();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change (add, remove, move, reset) rebuilds the whole grid; there is no
            // incremental update.
            Create();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Before the template is applied, Create only fills Rows; this call draws the grid.
            _grid = GetTemplateChild("PART_Grid") as Grid;
            Create();
        }

        /// <summary>Rebuilds the header and data rows from Columns and ItemsSource.</summary>
        public void Create()
        {
            // A new list on every rebuild, so rows and IsSelected flags from before are dropped;
            // SelectedIndex is not reset.
            Rows = new List<XTableRow>();
            var columns = Columns ?? new ColumnCollection();
            var items = new List<object>();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                    items.Add(item);
            }
            foreach (var item in items)
                Rows.Add(new XTableRow { Item = item });
            // Rows are filled even when there is no grid yet.
            if (_grid == null)
                return;
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            _grid.RowDefinitions.Clear();
            foreach (var col in columns)
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = col.Width });
            // The header row is always added; with every header hidden, its Auto height collapses
            // to nothing.
            _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < columns.Count; c++)
            {
                // A hidden header leaves that header cell empty; the column itself stays.
                if (!columns[c].IsVisibleHeaderCell)
                    continue;
                var header = columns[c].Header;
                // A HeaderDataModel shows its Header text, any other header its ToString, and null
                // shows empty text.
                var headerModel = header as TableControl.Model.HeaderDataModel;
                var cell = new XTableCell
                {
                    RowIndex = 0,
                    ColumnIndex = c,
                    Header = header,
                    Content = new TextBlock
                    {
                        Text = headerModel != null ? headerModel.Header : (header == null ? string.Empty : header.ToString()),
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                };
                Place(cell, 0, c, 1);
            }
            for (int r = 0; r < items.Count; r++)
            {
                _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Items that are not IItemObject show every column, each spanning one.
                var itemObject = items[r] as IItemObject;
                for (int c = 0; c < columns.Count; c++)
                {
                    var col = columns[c];
                    // A hidden cell leaves its column empty in this row; the next column still
                    // gets its own cell.
                    if (itemObject != null && !itemObject.GetVisible(col))
                        continue;
                    // A span below 1 is treated as 1.
                    int span = itemObject == null ? 1 : Math.Max(1, itemObject.GetColSpan(col));
                    var cell = new XTableCell
                    {
                        RowIndex = r + 1,
                        ColumnIndex = c,
                        Header = col.Header,
                        DataContext = items[r],
                        ContentTemplate = col.ContentTemplate,
                        CellEnums = col.CellEnums
                    };
                    if (col.Binding != null)
                        cell.SetBinding(ContentControl.ContentProperty, col.Binding);
                    Place(cell, r + 1, c, span);
                    // Skips the columns the span covers: span 3 at c = 1 covers 1 to 3, and the
                    // loop goes on at c = 4.
                    c += span - 1;
                }
            }
        }

        void Place(XTableCell cell, int row, int column, int span)
        {
            var lines = GridLinesVisibility;
            cell.BorderBrush = System.Windows.Media.Brushes.LightGray;
            // Thickness runs left, top, right, bottom. Vertical sets left and right, Horizontal
            // top and bottom, so Horizontal gives (0, 0.5, 0, 0.5). Two touching cells together
            // draw a 1-pixel line. Any other value draws no lines.
            cell.BorderThickness = new Thickness(
                lines == XTableGridLinesVisibility.All || lines == XTableGridLinesVisibility.Vertical ? 0.5 : 0,
                lines == XTableGridLinesVisibility.All || lines == XTableGridLinesVisibility.Horizontal ? 0.5 : 0,
                lines == XTableGridLinesVisibility.All || lines == XTableGridLinesVisibility.Vertical ? 0.5 : 0,
                lines == XTableGridLinesVisibility.All || lines == XTableGridLinesVisibility.Horizontal ? 0.5 : 0);
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            // A span of 1 is the grid's default.
            if (span > 1)
                Grid.SetColumnSpan(cell, span);
            _grid.Children.Add(cell);
        }
    }
}
