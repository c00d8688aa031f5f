/*
 * Walks an XML control tree inside a delegate passed to AsyncHelper.RunAsync and marks each
 * childless "Control" element with a Validated attribute of "True" or "False". The result depends
 * on the value of the matching data element and on its optional Pattern regex. Data sources are
 * resolved by XPath against the root, and nodes with no DataSource inherit their parent's. Error
 * counts on each control's parent and on the form are reset to zero.
 */
using System;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Xml;
using System.Text.RegularExpressions;

namespace DALMELIO.Html.Controls
{
    /// <summary>
    /// 校验通过错误数量 状态刷新帮助类
    /// </summary>
    public class ValidatedHelper
    {
        public static void RefreshValidated(DataModel root)
        {
            // The walk and the form-level reset run in order inside one delegate, so ErrorCount is
            // cleared after every control is marked.
            AsyncHelper.RunAsync(() =>
            {
                // Starts from the root's "Nodes" children, and the root node is also the XPath
                // context for the DataSource and ControlName lookups.
                ChangeControlValidated(root.Node.SelectNodes("Nodes"), root.Node);
                root.SetValue("ErrorCount", 0);
            });
        }

        /// <summary>
        /// 修改控件的验证属性
        /// </summary>
        private static void ChangeControlValidated(XmlNodeList nodes, XmlNode root, XmlNode parentDataSource = null)
        {
            foreach (XmlNode item in nodes)
            {
                var datasource = new DataModel(item).GetValueAsString("DataSource");
                // An empty DataSource inherits the parent's resolved node; otherwise the XPath is
                // evaluated from root and may yield null.
                var dsource = string.IsNullOrEmpty(datasource) ? parentDataSource : root.SelectSingleNode(datasource);
                // Any node with children, text included, is recursed into, so only childless nodes
                // reach the Control check.
                if (item.HasChildNodes)
                {
                    ChangeControlValidated(item.ChildNodes, root, dsource);
                }
                else
                {
                    if (item.Name == "Control")
                    {
                        string controlName = (item as XmlElement).GetAttribute("ControlName");
                        XmlElement element = item as XmlElement;
                        XmlElement xmlData = dsource?.SelectSingleNode(controlName) as XmlElement;
                        if (xmlData == null)
                        {
                            // Falls back to a lookup from the root when the data source is null or
                            // lacks that element.
                            xmlData = root.SelectSingleNode(controlName) as XmlElement;
                        }//if控件不存在 为字段校验
                        if (xmlData == null)
                        {
                            continue;
                        }

                        var val = new DataModel(xmlData).GetValueAsString("Value");
                        //是否为空的值
                        string validated = string.IsNullOrEmpty(val) ? "False" : "True";
                        //如果设置了正则表达式
                        if (xmlData.HasAttribute("Pattern"))
                        {
                            string pattern = xmlData.GetAttribute("Pattern").ToSafeString();
                            RegexOptions options = RegexOptions.Singleline;

                            // Example: with an empty Value and Pattern "^\d*$", the match
                            // succeeds, so the "False" set for emptiness becomes "True" only when
                            // CheckIsEmpty is false.
                            if (!Regex.Match(val, pattern, options).Success)
                            {
                                validated = "False";
                            }
                            else
                            {
                                if (xmlData.HasAttribute("CheckIsEmpty") && xmlData.GetAttribute("CheckIsEmpty").ToSafeBoolean() == false)
                                {
                                    validated = "True";
                                }
                            }
                        }
                        // The flag goes on the layout element, not on the data element it was
                        // checked against.
                        element.SetAttribute("Validated", validated);
                        // Each control resets its parent's error count within the walk,
                        // separately from the form-wide reset.
                        new DataModel(item.ParentNode).SetValue("ErrorCount", 0);
                    }
                }
            }
        }
    }
}
