/*
 * A content cell for the XTable control that mirrors keyboard focus into selection: gaining focus
 * sets IsSelected true and losing it sets it false. The IsSelected change callback then pushes the
 * selection up to the owning XTable, found through the cell's parent Grid and that Grid's
 * TemplatedParent, by setting the table's SelectedIndex and the matching row's IsSelected. Header
 * and CellEnums are plain dependency properties for templates to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System;
using System.Collections.Generic;

// XTableCell's default style is in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace DALMELIO.Core.Controls
{
    [Serializable]
    public class XTableCell : ContentControl
    {

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(XTableCell), new PropertyMetadata(null));

        /// <summary>
        /// The field is named CellValueProperty but registers the property as CellEnums, the name
        /// that bindings and the CellEnums wrapper use.
        /// </summary>
        public static readonly DependencyProperty CellValueProperty =
            DependencyProperty.Register("CellEnums", typeof(List<string>), typeof(XTableCell),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Reuses Selector's IsSelected property rather than registering a new one; the metadata
        /// makes bindings two-way by default and marks the value for journaling.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            Selector.IsSelectedProperty.AddOwner(typeof(XTableCell),
                                                 new FrameworkPropertyMetadata(false,
                                                                               FrameworkPropertyMetadataOptions.
                                                                                   BindsTwoWayByDefault |
                                                                               FrameworkPropertyMetadataOptions.Journal,
                                                                               OnIsSelectedChanged));

        internal int RowIndex { get; set; }

        internal int ColumnIndex { get; set; }

        /// <summary>
        /// Built from RowIndex, so RowIndex 2 gives group2.
        /// </summary>
        public string RowGroupName
        {
            get { return "group" + RowIndex; }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

       

        public List<string> CellEnums
        {
            get { return (List<string>)GetValue(CellValueProperty); }
            set { SetValue(CellValueProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Runs only when the value actually changes. SelectedIndex is set to this row even when
        /// the cell is being deselected. Rows is indexed by RowIndex - 1, so RowIndex 3 updates
        /// Rows[2]; a cell not inside a Grid templated by an XTable is ignored, and any exception,
        /// such as from RowIndex 0 giving index -1, is caught and discarded.
        /// </summary>
        private static void OnIsSelectedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try {
                var tableCell = (XTableCell)sender;
                var isSelected = (bool)e.NewValue;
                var grid = tableCell.Parent as Grid;
                if (null != grid) {
                    var table = grid.TemplatedParent as XTable;
                    if (null != table) {
                        table.SelectedIndex = tableCell.RowIndex;
                        table.Rows[tableCell.RowIndex - 1].IsSelected = isSelected;
                    }
                }

            }
            catch (Exception) {

            }


        }

        static XTableCell()
        {
           // Points the default style key at this type so WPF looks up this control's theme style
           // instead of ContentControl's.
           DefaultStyleKeyProperty.OverrideMetadata(typeof(XTableCell), new FrameworkPropertyMetadata(typeof(XTableCell)));
        }

        /// <summary>
        /// Focus events drive IsSelected, which in turn triggers OnIsSelectedChanged and updates
        /// the owning table.
        /// </summary>
        public XTableCell()
        {
            this.GotFocus += new RoutedEventHandler(XTableCell_GotFocus);
            this.LostFocus += new RoutedEventHandler(XTableCell_LostFocus);
        }

        void XTableCell_LostFocus(object sender, RoutedEventArgs e)
        {
            IsSelected = false;
        }
       
        void XTableCell_GotFocus(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
        }
    }
}
