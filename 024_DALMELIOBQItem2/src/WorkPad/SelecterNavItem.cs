/*
 * A navigation tree node with a three-state check. Checking or unchecking a node pushes the value
 * down to all its descendants, and each change reports upward. A parent becomes true or false when
 * all its children agree, and null when they differ. The constructor links a node into its
 * parent's Items, and DataSource is what the select detail view queries for each node.
 */
using DALMELIO.Core.ViewModels;
using System.Collections.ObjectModel;

namespace DALMELIO.BQItem2.WorkPad
{
    public class SelecterNavItem : ViewModel
    {
        private string _title = string.Empty;
        public Core.Reports2.IDataSource DataSource { get; set; }
        /// <summary>
        /// New nodes start checked, so a fresh tree counts as fully selected.
        /// </summary>
        bool? isChecked = true;

        public SelecterNavItem(string title, SelecterNavItem parent, Core.Reports2.IDataSource data)
        {
            if (parent != null)
            {
                Parent = parent;
                parent.Items.Add(this);
            }
            Title = title;
            DataSource = data;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }

        public SelecterNavItem Parent
        {
            get;
            set;
        }

        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                // Assigning the current value does nothing, and this guard is what ends the
                // back-and-forth updates between parent and children.
                if (isChecked != value)
                {
                    SetProperty(ref isChecked, value, nameof(IsChecked));
                    if (isChecked == true)
                    {
                        if (items.Count > 0)
                        {
                            // Each child reports back to this node as it changes. This node can
                            // therefore pass through null until the last child is set and all
                            // siblings agree again.
                            foreach (var item in items)
                            {
                                item.IsChecked = true;
                            }
                        }
                        if (Parent != null)
                        {
                            // The parent becomes null if any sibling is not true, and true
                            // otherwise. For example, two children, one true and one false, give a
                            // null parent.
                            bool b = false;
                            foreach (var item in Parent.Items)
                            {
                                if (item.IsChecked != true)
                                {
                                    b = true;
                                    break;
                                }
                            }
                            if (b)
                            {
                                Parent.IsChecked = null;
                            }
                            else
                            {
                                Parent.IsChecked = true;
                            }
                        }
                    }
                    else if (isChecked == false)
                    {
                        // Unchecking mirrors the checked case, with siblings compared against
                        // false.
                        if (Items != null)
                        {
                            foreach (var item in Items)
                            {
                                item.IsChecked = false;
                            }
                        }
                        if (Parent != null)
                        {
                            bool b = false;
                            foreach (var item in Parent.Items)
                            {
                                if (item.IsChecked != false)
                                {
                                    b = true; break;
                                }
                            }
                            if (b)
                            {
                                Parent.IsChecked = null;
                            }
                            else
                            {
                                Parent.IsChecked = false;
                            }
                        }
                    }
                    else
                    {
                        // An indeterminate node leaves its children as they are and only makes its
                        // parent indeterminate.
                        if (Parent != null)
                        {
                            Parent.IsChecked = null;
                        }
                    }
                }
            }
        }
        ObservableCollection<SelecterNavItem> items = new ObservableCollection<SelecterNavItem>();
        public ObservableCollection<SelecterNavItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                SetProperty(ref items, value, nameof(Items));
            }
        }
    }
}
