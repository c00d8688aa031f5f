/*
 * Extends the lite tree view with grid-view columns so that tree items can be shown in columns.
 * Columns holds the live column set. The attached BindableColumns property lets a view model
 * supply an ObservableCollection, whose contents are copied into Columns and whose later changes
 * are replayed onto it. The control also records the most recent non-null selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Controls.LiteTreeView;
using DALMELIO.Core.Util;

namespace DALMELIO.Core.Controls
{
	public class LiteTreeListViewControl : LiteTreeViewControl
	{
		#region DependencyProperty & Constructor

		public static readonly DependencyProperty AllowsColumnReorderProperty;
		public static readonly DependencyProperty ColumnsProperty;
		public static readonly DependencyProperty BindableColumnsProperty;

		public LiteTreeListViewControl()
		{
			// The Columns metadata default is null, so each instance creates its own collection
			// here; BindableColumnsPropertyChanged clears and fills it and would fail on null.
			this.Columns = new GridViewColumnCollection();
		}

		static LiteTreeListViewControl()
		{
			AllowsColumnReorderProperty = DependencyProperty.Register("AllowsColumnReorder", typeof(bool), typeof(LiteTreeListViewControl), new UIPropertyMetadata(false));
			ColumnsProperty = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(LiteTreeListViewControl), new UIPropertyMetadata(null));
			// Registered as attached, but the change callback casts the target to this control, so
			// it only works on a LiteTreeListViewControl.
			BindableColumnsProperty = DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<GridViewColumn>), typeof(LiteTreeListViewControl),
				new UIPropertyMetadata(null, BindableColumnsPropertyChanged));
			// Overrides the selection metadata for this type only, so that OnSelecteItemChanged
			// sees every selection change.
			Selector.SelectedItemProperty.OverrideMetadata(typeof(LiteTreeListViewControl), new FrameworkPropertyMetadata(null, OnSelecteItemChanged));
		}

		private object _lastSelectedItem;

		private static void OnSelecteItemChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var liteTreeListViewControl = dependencyObject as LiteTreeListViewControl;
			// A null new value, meaning the selection was cleared, is ignored, so
			// _lastSelectedItem keeps the previous item.
			if (dependencyPropertyChangedEventArgs.NewValue != null)
			{
				liteTreeListViewControl._lastSelectedItem = dependencyPropertyChangedEventArgs.NewValue;
			}
		}

		#endregion

		#region Properties

		public GridViewColumnCollection Columns
		{
			get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}

		public bool AllowsColumnReorder
		{
			get { return (bool)GetValue(AllowsColumnReorderProperty); }
			set { SetValue(AllowsColumnReorderProperty, value); }
		}

		public static void SetBindableColumns(DependencyObject element, ObservableCollection<GridViewColumn> value)
		{
			element.SetValue(BindableColumnsProperty, value);
		}

		public static ObservableCollection<GridViewColumn> GetBindableColumns(DependencyObject element)
		{
			return (ObservableCollection<GridViewColumn>)element.GetValue(BindableColumnsProperty);
		}

		/// <summary>
		/// Copies the new collection's items into Columns in order, then subscribes to its changes;
		/// a null value leaves Columns empty.
		/// </summary>
		private static void BindableColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			LiteTreeListViewControl treeListView = source as LiteTreeListViewControl;
			ObservableCollection<GridViewColumn> columns = e.NewValue as ObservableCollection<GridViewColumn>;
			treeListView.Columns.Clear();
			if (columns == null) return;

			foreach (var column in columns)
			{
				treeListView.Columns.Add(column);
			}

			columns.CollectionChanged += (sender, e2) =>
			{
				var args = e2;
				// ObservableCollection.Clear raises Reset without NewItems, so this normally just
				// empties Columns.
				if (args.Action == NotifyCollectionChangedAction.Reset)
				{
					treeListView.Columns.Clear();
					if (args.NewItems != null)
					{
						foreach (var newItem in args.NewItems)
						{
							treeListView.Columns.Add((GridViewColumn)newItem);
						}
					}
				}
				else if (args.Action == NotifyCollectionChangedAction.Add)
				{
					foreach (var newItem in args.NewItems)
					{
						treeListView.Columns.Add((GridViewColumn)newItem);
					}
				}
				else if (args.Action == NotifyCollectionChangedAction.Move)
				{
					// Indices match only while both collections stay in step, which the initial
					// copy and these handlers maintain.
					treeListView.Columns.Move(args.OldStartingIndex, args.NewStartingIndex);
				}
				else if (args.Action == NotifyCollectionChangedAction.Remove)
				{
					// Removal is by column instance, not by index.
					foreach (var item in args.OldItems)
					{
						treeListView.Columns.Remove((GridViewColumn)item);
					}
				}
				else if (args.Action == NotifyCollectionChangedAction.Replace)
				{
					// Only the first new item is applied at NewStartingIndex; an
					// ObservableCollection replacement carries one item.
					treeListView.Columns[args.NewStartingIndex] = args.NewItems[0] as GridViewColumn;
				}
			};
		}

		#endregion

		#region HaveChildrenCollectionWrapper

		/// <summary>
		/// Presents any enumerable as an IHaveChildren whose Children is that collection.
		/// </summary>
		private class HaveChildrenCollectionWrapper : IHaveChildren
		{
			public HaveChildrenCollectionWrapper(IEnumerable collection)
			{
				this.Children = collection;
			}

			public IEnumerable Children { get; private set; }
		}

		#endregion
	}
}
