/*
 * The Close extension used by the message controls walks up the visual tree to the first
 * ContentControl ancestor and sets its Content to null, detaching the control. A hosting Window is
 * itself a ContentControl, so it can be the one emptied.
 */
namespace DALMELIO.Themes.Controls.MessageBox
{
    public static class UserControlExtension
    {
        public static void Close(this System.Windows.Controls.UserControl control)
        {
            System.Windows.DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(control);
            // Stops at the root, where GetParent returns null. With no ContentControl ancestor,
            // nothing happens.
            while (!(parent is System.Windows.Controls.ContentControl) && parent != null)
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            if (parent is System.Windows.Controls.ContentControl)
            {
                (parent as System.Windows.Controls.ContentControl).Content = null;
            }
        }
    }
}
