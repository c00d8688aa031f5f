/*
 * Lays items out as a waterfall. The control builds one vertical ItemsControl per column inside
 * the template's UniformGrid and drops each new item into the column that is currently shortest.
 * InitPanel rebuilds the columns and refills them from ItemsSource. It runs on Loaded and whenever
 * Columns changes, but only once the template has supplied grdRoot. Later additions and removals
 * are mirrored into the columns by OnItemsChanged.
 */
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DALMELIO.Core.Controls
{
    [Serializable]
    [TemplatePart(Name = "grdRoot", Type = typeof(UniformGrid))]
    public class WaterfallControl : ItemsControl
    {
        private UniformGrid grdRoot;
        private List<ItemsControl> itemsContorls;
        public int Columns
        {
            get
            {
                return (int)GetValue(ColumnsProperty);
            }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 3 columns. A value below 1 throws ArgumentOutOfRangeException from the
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
        DependencyProperty.Register("Columns", typeof(int), typeof(WaterfallControl), new PropertyMetadata(3, OnColumnsChanged));

        static void OnColumnsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int value = (int)e.NewValue;
            if (value < 1)
            {
                throw new ArgumentOutOfRangeException("Columns");
            }
            (sender as WaterfallControl).Columns = value;
            (sender as WaterfallControl).InitPanel();
        }

        public WaterfallControl()
        {
            Loaded += WaterfallControl_Loaded;
            itemsContorls = new List<ItemsControl>();
        }

        private void WaterfallControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitPanel();
        }

        /// <summary>
        /// Before Loaded or before OnApplyTemplate there is nothing to fill, and Loaded calls this
        /// again later. Existing columns are emptied and dropped, and then Columns new ones are
        /// created with the current ItemTemplate.
        /// </summary>
        private void InitPanel()
        {
            if (!IsLoaded)
            {
                return;
            }
            if (grdRoot == null)
            {
                return;
            }
            grdRoot.Children.Clear();
            foreach (var item in itemsContorls)
            {
                item.Items.Clear();
            }
            itemsContorls.Clear();
            for (int i = 0; i < Columns; i++)
            {
                ItemsControl itemsControl = new ItemsControl();
                itemsControl.ItemTemplate = this.ItemTemplate;
                itemsControl.VerticalAlignment = VerticalAlignment.Top;
                grdRoot.Children.Add(itemsControl);
                itemsContorls.Add(itemsControl);
            }
            if (this.ItemsSource != null)
            {
                var enumerator = this.ItemsSource.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    AddChild(enumerator.Current);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            grdRoot = this.GetTemplateChild("grdRoot") as UniformGrid;
        }

        /// <summary>
        /// Picks the column with the smallest ActualHeight. Because OrderBy is stable, ties go to
        /// the first such column, so heights 120, 80, 80 choose the second one. UpdateLayout then
        /// refreshes that column's height, so the next call sees the added item. Nothing is added
        /// when no columns exist yet.
        /// </summary>
        protected override void AddChild(object value)
        {
            ItemsControl itemsControl =itemsContorls.OrderBy(t => t.ActualHeight).FirstOrDefault();
            if (itemsControl == null)
            {
                return;
            }
            itemsControl.Items.Add(value);
            itemsControl.UpdateLayout();
        }

        /// <summary>
        /// Only Add and Remove are handled; Reset, Replace and Move leave the columns as they are.
        /// A removal tries every column because no record is kept of which column holds an item.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add ||
                e.Action == NotifyCollectionChangedAction.Remove)
            {
                var changedItems = e.Action == NotifyCollectionChangedAction.Add ? e.NewItems : e.OldItems;
                var enumerator = changedItems.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        AddChild(enumerator.Current);
                    }
                    else
                    {
                        foreach (var item in itemsContorls)
                        {
                            item.Items.Remove(enumerator.Current);
                        }
                    }
                }
            }
        }
    }
}
