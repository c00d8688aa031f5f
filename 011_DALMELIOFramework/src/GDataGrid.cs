/*
 * Data grid with optional row numbering, an error border and a few behaviour overrides. Row
 * numbers go into each DataGridRow's Header, a cell built by CreateRowNoColumn binds to that
 * header, and ShowRowNO toggles the first column. When ID and PID name string properties on the
 * items, GDataGrid_LoadingRow numbers top-level rows 1, 2, 3 and their children parent.n,
 * remembering each parent's number in parents. Wheel events are re-raised as bubbling MouseWheel,
 * begin-edit is always allowed and ErrorMsg colours the border.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    public class GDataGrid : DataGrid
    {
        public bool ShowRowNO
        {
            get { return (bool)GetValue(ShowRowNOProperty); }
            set { SetValue(ShowRowNOProperty, value); }
        }
        /// <summary>
        /// Defaults to true; a change shows or collapses whichever column is first and does not
        /// touch the row headers.
        /// </summary>
        public static readonly DependencyProperty ShowRowNOProperty = DependencyProperty.Register("ShowRowNO", typeof(bool), typeof(GDataGrid), new PropertyMetadata(true, OnShowRowNOChanged));
        private static void OnShowRowNOChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                GDataGrid _this = d as GDataGrid;
                if (_this.Columns != null && _this.Columns.Count > 0)
                {
                    _this.Columns[0].Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        /// <summary>
        /// ID and PID name item properties read by reflection; with both set, rows are numbered as
        /// parents and children instead of 1, 2, 3.
        /// </summary>
        public string ID
        {
            get { return (string)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }
        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(string), typeof(GDataGrid), new PropertyMetadata(null));
        public string PID
        {
            get { return (string)GetValue(PIDProperty); }
            set { SetValue(PIDProperty, value); }
        }
        public static readonly DependencyProperty PIDProperty = DependencyProperty.Register("PID", typeof(string), typeof(GDataGrid), new PropertyMetadata(null));
        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }
        /// <summary>
        /// The empty default keeps the border transparent; any message that is non-empty after
        /// ToSafeString turns it red.
        /// </summary>
        public static readonly DependencyProperty ErrorMsgProperty = DependencyProperty.Register("ErrorMsg", typeof(string), typeof(GDataGrid), new PropertyMetadata("", OnErrorMsgChanged));
        private static void OnErrorMsgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                GDataGrid _this = d as GDataGrid;
                _this.BorderBrush = string.IsNullOrEmpty(e.NewValue.ToSafeString()) ? System.Windows.Media.Brushes.Transparent : System.Windows.Media.Brushes.Red;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }
        public bool ClearSelectedOnLoad
        {
            get { return (bool)GetValue(ClearSelectedOnLoadProperty); }
            set { SetValue(ClearSelectedOnLoadProperty, value); }
        }
        public static readonly DependencyProperty ClearSelectedOnLoadProperty = DependencyProperty.Register("ClearSelectedOnLoad", typeof(bool), typeof(GDataGrid), new PropertyMetadata(true));


        /// <summary>
        /// Builds a centred cell whose text is bound to the Header of the DataGridRow that contains
        /// it, so the cell shows whatever number the row-loading handler writes there.
        /// </summary>
        private static DataGridTemplateColumn CreateRowNoColumn()
        {
            var noCol = new DataGridTemplateColumn();
            noCol.Header = "序号";
            noCol.Width = 50.0;
            var tbHeader = new System.Windows.Data.Binding()
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                Path = new PropertyPath("Header"),
                Mode = BindingMode.TwoWay
            };
            var factoryTb = new FrameworkElementFactory(typeof(TextBlock));
            factoryTb.SetBinding(TextBlock.TextProperty, tbHeader);
            factoryTb.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            factoryTb.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = factoryTb;
            noCol.CellTemplate = dt;
            return noCol;
        }


        // 存储当前行的父节点
        private Dictionary<string, int> parents = new Dictionary<string, int>();
        /// <summary>
        /// The transparent border of thickness 1 reserves the space that the error state colours
        /// red, so showing an error does not shift the layout.
        /// </summary>
        public GDataGrid()
        {
            BorderBrush = System.Windows.Media.Brushes.Transparent;
            BorderThickness = new Thickness(1, 1, 1, 1);
            PreviewMouseWheel += GridTable_PreviewMouseWheel;
            Loaded += GDataGrid_Loaded;
        }

        private void GDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting index 0 before -1 turns the clear into a real selection change even when
            // nothing was selected, so SelectionChanged is raised; without an items source only -1
            // is set.
            if (ClearSelectedOnLoad)
            {
                if (this.ItemsSource != null) this.SelectedIndex = 0;

                this.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Writes the row number into e.Row.Header. Any error, such as a missing property or a
        /// non-string ID, is thrown and logged, and that row is not numbered.
        /// </summary>
        private void GDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // With ShowRowNO off or no items source, row headers are left untouched.
                if (ShowRowNO && ItemsSource != null)
                {
                    if (!string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(PID))
                    {
                        var idp = e.Row.Item?.GetType()?.GetProperty(ID);
                        var pidp = e.Row.Item?.GetType()?.GetProperty(PID);
                        if (idp == null) throw new Exception($"ItemsSource中不存在{ID}属性字段");
                        if (pidp == null) throw new Exception($"ItemsSource中不存在{PID}属性字段");

                        var id = idp.GetValue(e.Row.Item);
                        var pid = pidp.GetValue(e.Row.Item);
                        if (!(id is string))
                        {
                            throw new Exception($"ItemsSource中{ID}与{PID}属性字段只支持string类型");
                        }

                        // A top-level row's number is its 1-based index minus the child rows
                        // before it. Example: with items A, B (child of A), C (child of A) and D,
                        // row D sits at index 3 with two children before it, so 3 + 1 - 2 = 2.
                        if (string.IsNullOrEmpty(pid as string))
                        {
                            int ok = 0;
                            foreach (var item in ItemsSource)
                            {
                                if (item == e.Row.Item)
                                {
                                    break;
                                }
                                if (!string.IsNullOrEmpty(item.GetType()?.GetProperty(PID)?.GetValue(item) as string))
                                    ok++;
                            }
                            var value = e.Row.GetIndex() + 1 - ok;
                            e.Row.Header = value;
                            // Stored so that children can prefix their parent's number; loading
                            // the same ID again overwrites the entry.
                            parents[id as string] = value;
                        }
                        else
                        {
                            // A child gets parent.n, n counting the parent's rows up to it, so a
                            // row loaded again keeps its number; a parent not yet seen throws and
                            // is logged.
                            int n = 1;
                            foreach (var item in ItemsSource)
                            {
                                if (item == e.Row.Item)
                                {
                                    break;
                                }
                                if (Equals(item.GetType()?.GetProperty(PID)?.GetValue(item), pid))
                                    n++;
                            }
                            // For C in the example above, the one earlier sibling B makes n = 2
                            // and the header "1.2".
                            e.Row.Header = $"{parents[(pid as string)]}.{n}";
                        }
                    }
                    else
                    {
                        // Flat numbering uses the 1-based row index.
                        e.Row.Header = (e.Row.GetIndex() + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
        /// <summary>
        /// Copies the wheel data into a new MouseWheel event raised on the grid itself, so it
        /// bubbles from the grid to its ancestors; the original preview event is not marked
        /// handled.
        /// </summary>
        private void GridTable_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                arg.RoutedEvent = UIElement.MouseWheelEvent;
                arg.Source = sender;
                (sender as GDataGrid).RaiseEvent(arg);
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        /// <summary>
        /// Answers the begin-edit query with true without calling the base, so the base class
        /// conditions are not consulted.
        /// </summary>
        protected override void OnCanExecuteBeginEdit(CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
