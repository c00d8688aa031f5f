/*
 * Runs the evaluation plugin's start-up step: it builds a DataModel for the 评标办法 path and walks
 * its XML tree depth-first. Any node that has default items under Extension/Controls/Default but
 * no Item children of its own gets a deep copy of those defaults.
 */
using DALMELIO.Core.Command;
using System.Windows.Threading;
using DALMELIO.Core.Util;
using DALMELIO.Core;
using System.Xml;
using DALMELIO.Core.ViewModels;
using System.Windows.Controls;

namespace DALMELIO.Evaluation
{
    /// <summary>
    /// 评标办法插件启动命令
    /// </summary>
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
            DataModel mainModel = new DataModel("评标办法");
            CopyDefaultNodes(mainModel.Node);

        }

        private void CopyDefaultNodes(XmlNode root)
        {
            if (root != null)
            {
                if (root.ChildNodes != null && root.ChildNodes.Count > 0)
                {
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        CopyDefaultNodes(node);
                    }
                }

                // Children are handled before their parent, and the Item check sees only direct
                // children, so defaults copied into a child never count as the parent's own items.
                var defaultNodes = root.SelectNodes("Extension/Controls/Default/Item");
                if (defaultNodes != null && defaultNodes.Count > 0)
                {
                    var itemNodes = root.SelectNodes("Item");//只拷贝没有Item节点的。
                    if (itemNodes == null || itemNodes.Count == 0)
                    {
                        foreach (XmlNode node in defaultNodes)
                        {
                            root.AppendChild(node.Clone());
                        }
                    }
                }

            }
        }
    }
}
