using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// A node of the uninstall tree (地区 → 行业 → [子行业_]专业) with a three-state check: setting true or
    /// false sets every child the same, and the parent then becomes true or false when all its children
    /// agree, else null (partly checked). Leaves hold the module json files they stand for. The caller
    /// adds the node to its parent's Items.
    /// </summary>
    public class SelecterNavItem : BaseModel
    {
        private bool? _isChecked = false;

        public SelecterNavItem(string name, string displayName, SelecterNavItem parent)
        {
            Name = name;
            DisplayName = displayName;
            Parent = parent;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public SelecterNavItem Parent { get; private set; }

        public ObservableCollection<SelecterNavItem> Items { get; } = new ObservableCollection<SelecterNavItem>();

        /// <summary>
        /// The module json files of this leaf.
        /// </summary>
        public List<string> Paths { get; } = new List<string>();

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (!SetProperty(ref _isChecked, value, "IsChecked"))
                return;

            if (updateChildren && value.HasValue)
            {
                foreach (var item in Items)
                    item.SetIsChecked(value, true, false);
            }

            if (updateParent && Parent != null)
                Parent.UpdateFromChildren();
        }

        private void UpdateFromChildren()
        {
            bool? state = null;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i == 0)
                {
                    state = Items[i].IsChecked;
                }
                else if (state != Items[i].IsChecked)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }
    }
}
