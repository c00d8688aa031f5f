using System.Windows.Controls;

namespace DALMELIO.Template.Models
{
    /// <summary>
    /// "投标文件格式"章节的显示：列出该章节下各组成部分的名称。
    /// </summary>
    public class TenderFileFormat : UserControl
    {
        public TenderFileFormat(NavTreeNode node)
        {
            var list = new ListBox { DisplayMemberPath = "Name", ItemsSource = node.Items };
            var panel = new DockPanel();
            var title = new TextBlock { Text = node.Name, Margin = new System.Windows.Thickness(4) };
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(list);
            Content = panel;
        }
    }
}
