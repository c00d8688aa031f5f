/*
 * Computes how deeply a TreeViewItem is nested by walking the WPF visual tree upward to each
 * enclosing TreeViewItem until the TreeView or the top of the tree is reached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DALMELIO.Framework
{
    /// <summary>
    /// <see cref="TreeViewItem"/> related extension methods.
    /// </summary>
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns at once, so this acts as an if: a top-level item gives 0, its
            // child 1 and a grandchild 2.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = item != null ? VisualTreeHelper.GetParent(item) : null;
            // Intermediate visual elements are skipped. Reaching a TreeView, or running out of
            // parents as for an item not in a visual tree, yields null.
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                if (parent != null)
                    parent = VisualTreeHelper.GetParent(parent);
                else
                    break;
            }
            return parent as TreeViewItem;
        }
    }
}
