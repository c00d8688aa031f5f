/*
 * Code-behind for a WPF page that shows TemplateNode trees from a TemplatePageModel. Choosing a
 * node, or right-clicking it (which focuses its TreeViewItem), writes that node to the model's
 * SelectedNode. On load, every node gets depth-first string IDs, with each node's NodePID holding
 * its parent's ID.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DALMELIO.Framework;
using DALMELIO.ZhengCai.TongYong.TB;

#endregion

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public enum ENodeEnum
    {
        HtmlNode = 0,
        HtmlMark,
        WordNode,
        WordMark
    }
    public partial class TemplatePage : DALMELIO.Framework.Page
    {
        public TemplatePage()
        {
            InitializeComponent();
        }



        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                var item = e.NewValue as TemplateNode;
                var model = DataContext as TemplatePageModel;
                if (model != null && item != null)
                {
                    // Non-TemplateNode items and a missing model are ignored, leaving SelectedNode
                    // unchanged.
                    model.SelectedNode = item;
                }
        }
            catch (Exception ex)
        {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
       
        /// <summary>
        /// 鼠标右键单击时选中被单击的节点
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicks usually land on a text or border element inside the item, so the walk
                // climbs to the enclosing TreeViewItem.
                var treeviewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
                if (treeviewItem != null)
                {
                    // Focusing a TreeViewItem selects it, so TreeView_SelectedItemChanged then
                    // updates the model.
                    treeviewItem.Focus();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo(ex.Message);
            }
        }

        DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Matches the exact type only, so subclasses of T are skipped; returns null if no
            // ancestor matches.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
        //为每个节点加Id
        int BindingNodeIDAndPID(TemplateNode Node, int id,int pid)
        {
            if (Node.ChildNodes.Count>0)
            {
                foreach (var nodeChild in Node.ChildNodes)
                {
                    id++;
                    nodeChild.NodePID = pid.ToString();
                    nodeChild.NodeID = id.ToString();
                    // pid stays fixed across siblings while id keeps rising, so the return value
                    // is the highest ID used in this subtree.
                    id=BindingNodeIDAndPID(nodeChild,id,id);
                }
            }
            return id;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var model = DataContext as TemplatePageModel;
                if (model != null)
                {
                    // Lets bindings on SelectedNode re-read its value now that the page is loaded.
                    model.RaisePropertyChanged(nameof(model.SelectedNode));
                    if (model.DocTree.Count>0)
                    {
                        //设置每个节点ID
                        int NodeID = 0;
                        foreach (var node in model.DocTree)
                        {
                            NodeID++;
                            node.NodePID = "-1";
                            node.NodeID = NodeID.ToString();
                            // Example: roots A(A1(A1a), A2) and B get IDs A=1, A1=2, A1a=3, A2=4,
                            // B=5; parents are A1→1, A1a→2, A2→1, and roots get "-1".
                            NodeID = BindingNodeIDAndPID(node, NodeID, NodeID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
