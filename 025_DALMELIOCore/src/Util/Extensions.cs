using System;
using System.Text;
using System.Xml;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// XmlNode helpers over the attribute layout of Data.xml (values in attributes, the form
    /// description of a node under its "Extension" child), and expression evaluation on strings.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The attribute's text; without such an attribute, as DataModel.GetValue reads it, the Value of the child
        /// element at that path (e.g. "设置/是否多标段"); an empty string when the node or both are missing.
        /// </summary>
        public static string GetValue(this XmlNode node, string attribute)
        {
            if (node == null || node.Attributes == null || string.IsNullOrEmpty(attribute))
                return string.Empty;
            var a = node.Attributes[attribute];
            return a != null ? a.Value : node.SelectSingleNode(attribute).GetSafeAttributeValue("Value");
        }

        public static string GetValueAsString(this XmlNode node, string attribute)
        {
            return GetValue(node, attribute);
        }

        public static bool GetValueAsBoolean(this XmlNode node, string attribute, bool defaultValue = false)
        {
            return GetValue(node, attribute).ToSafeBoolean(defaultValue);
        }

        public static double GetValueAsDouble(this XmlNode node, string attribute)
        {
            return GetValue(node, attribute).ToSafeDouble();
        }

        public static int GetValueAsInt(this XmlNode node, string attribute)
        {
            return GetValue(node, attribute).ToSafeInt();
        }

        /// <summary>The node at the path under this node's "Extension" child; null when absent.</summary>
        public static XmlNode GetExtensionNode(this XmlNode node, string path)
        {
            if (node == null)
                return null;
            return node.SelectSingleNode(string.IsNullOrEmpty(path) ? "Extension" : "Extension/" + path);
        }

        /// <summary>
        /// Absolute path of an element from the document root, e.g. "/DALMELIO/a/Item[2]"; a position
        /// is given only where same-named siblings exist. Attributes end in "/@name". Null gives "".
        /// </summary>
        public static string GetXPath(this XmlNode node)
        {
            if (node == null)
                return string.Empty;
            if (node.NodeType == XmlNodeType.Attribute)
            {
                var owner = ((XmlAttribute)node).OwnerElement;
                return GetXPath(owner) + "/@" + node.Name;
            }
            var sb = new StringBuilder();
            for (var n = node; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
            {
                string step = n.Name;
                var parent = n.ParentNode;
                if (parent != null && parent.NodeType == XmlNodeType.Element)
                {
                    int index = 0, count = 0;
                    foreach (XmlNode sibling in parent.ChildNodes)
                    {
                        if (sibling.NodeType == XmlNodeType.Element && sibling.Name == n.Name)
                        {
                            count++;
                            if (sibling == n)
                                index = count;
                        }
                    }
                    if (count > 1)
                        step += "[" + index + "]";
                }
                sb.Insert(0, "/" + step);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Merges src into dest: every element and attribute of src that dest lacks at the same
        /// place is copied into dest; what dest already holds is kept.
        /// </summary>
        public static void Combine(XmlDocument dest, XmlDocument src)
        {
            if (dest == null || src == null || dest.DocumentElement == null || src.DocumentElement == null)
                return;
            if (dest.DocumentElement.Name != src.DocumentElement.Name)
                return;
            CombineNode(dest, dest.DocumentElement, src.DocumentElement);
        }

        static void CombineNode(XmlDocument doc, XmlElement dest, XmlElement src)
        {
            foreach (XmlAttribute a in src.Attributes)
            {
                if (!dest.HasAttribute(a.Name))
                    dest.SetAttribute(a.Name, a.Value);
            }
            // Children are paired by name and position among same-named siblings.
            var seen = new System.Collections.Generic.Dictionary<string, int>();
            foreach (XmlNode child in src.ChildNodes)
            {
                var e = child as XmlElement;
                if (e == null)
                    continue;
                int pos;
                seen.TryGetValue(e.Name, out pos);
                seen[e.Name] = pos + 1;
                XmlElement match = null;
                int i = 0;
                foreach (XmlNode d in dest.ChildNodes)
                {
                    if (d is XmlElement && d.Name == e.Name)
                    {
                        if (i == pos)
                        {
                            match = (XmlElement)d;
                            break;
                        }
                        i++;
                    }
                }
                if (match == null)
                    dest.AppendChild(doc.ImportNode(e, true));
                else
                    CombineNode(doc, match, e);
            }
        }

        /// <summary>Evaluates an expression whose {variables} are read through the evaluator.</summary>
        public static string Evaluate(this string expression, VariableValueEvaluator evaluator, params object[] args)
        {
            return CalculatorHelper.Evaluate(expression, evaluator, args);
        }
    }
}
