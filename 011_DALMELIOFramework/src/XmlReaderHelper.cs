/*
 * Walks an XmlReader forward-only without loading a document. ReadChildElements yields each child
 * element in turn, wrapped in an XmlNode holding a subtree reader. ForEach visits elements depth
 * first: it calls the action on each element before reading that element's children from the same
 * subtree reader. Each visit is given its index among consecutive same-named siblings and two
 * paths, such as "/a/b" and "/a[0]/b[1]". The reader only moves forward, so a node's Reader is
 * usable during its callback and not afterwards.
 */
using System.Collections.Generic;
using System.Xml;

namespace DALMELIO.Framework
{
    public static class XmlReaderHelper
    {
        /// <summary>
        /// Wraps one element's subtree reader. Index, SimpleXPath and XPath stay at their defaults
        /// until ForEach fills them in.
        /// </summary>
        public class XmlNode
        {
            public XmlReader Reader;
            public int Index = 0;
            public XmlNode(XmlReader reader)
            {
                // MoveToContent moves the fresh subtree reader onto the element itself, so Name
                // and GetAttribute report that element.
                reader.MoveToContent();
                Reader = reader;
            }
            public string Name
            {
                get
                {
                    return Reader.Name;
                }
            }

            public string SimpleXPath
            {
                get;
                set;
            }

            public string XPath
            {
                get;
                set;
            }

            public string GetAttribute(string name)
            {
                return Reader.GetAttribute(name);
            }
        }

        /// <summary>
        /// From an element with content, reads until the depth returns to the element's level and
        /// then reads past its end tag. From an empty element or any other node, it reads once.
        /// Returns whether the reader could move on.
        /// </summary>
        public static bool SkipSubtree(this XmlReader reader)
        {
            reader.MoveToElement();
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
            {
                int parentDepth = reader.Depth;
                while (reader.Read() && parentDepth < reader.Depth)
                {
                    // Do nothing.
                }
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    return reader.Read();
                }
                return false;
            }
            return reader.Read();
        }
        public static bool ReadToNextSibling(this XmlReader reader)
        {
            // A reader with no current name, such as one in its initial state, has no sibling to
            // move to.
            if (reader.Name == null || reader.Name.Length == 0)
            {
                return false;
            }
            // Skips whole subtrees until it reaches the next element at the same level, which
            // returns true. An end tag means the parent has closed, which returns false.
            while (SkipSubtree(reader))
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        return true;
                    case XmlNodeType.EndElement:
                        return false;
                }
                if (reader.EOF)
                {
                    return false;
                }
            }
            return false;
        }
        public static bool ReadToDescendant(this XmlReader reader)
        {
            // In the initial state Depth is 0, so pdepth drops to -1 and the root element at depth
            // 0 counts as a descendant. On an element, only its children or deeper elements
            // qualify.
            int pdepth = reader.Depth;
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.IsEmptyElement)
                {
                    return false;
                }
            }
            else if (reader.ReadState == System.Xml.ReadState.Initial)
            {
                pdepth--;
            }
            else
            {
                return false;
            }
            while (reader.Read() && reader.Depth > pdepth)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    return true;
                }
            }
            return false;
        }
        public static IEnumerable<XmlNode> ReadChildElements(this XmlReader reader)
        {
            if (ReadToDescendant(reader))
            {
                // ReadSubtree gives a reader limited to the current element. Children are yielded
                // lazily, and all of them share the same underlying reader.
                yield return new XmlNode(reader.ReadSubtree());
                while (ReadToNextSibling(reader))
                    yield return new XmlNode(reader.ReadSubtree());
            }
        }

        private static void ForEach(IEnumerable<XmlNode> items, System.Action<XmlNode> action, string simpleXPath = "", string XPath = "")
        {
            int i = 0;
            string pname = string.Empty;
            foreach (var item in items)
            {
                var reader = item.Reader;
                // The index counts runs of consecutive equal names and resets when the name
                // changes. Children a, a, b, a get indices 0, 1, 0, 0.
                if (!item.Name.Equals(pname))
                    i = 0;
                pname = item.Name;
                item.Index = i;
                item.SimpleXPath = simpleXPath + "/" + reader.Name;
                // For the second of two consecutive <b> elements under the root <a>, SimpleXPath
                // is "/a/b" and XPath is "/a[0]/b[1]".
                item.XPath = XPath + "/" + reader.Name + "[" + item.Index + "]";
                action.Invoke(item);
                // The children are read after the action returns, from the subtree reader the item
                // already holds.
                ForEach(reader.ReadChildElements(), action, item.SimpleXPath, item.XPath);
                i++;
            }
        }

        public static void ForEach(this XmlReader reader, System.Action<XmlNode> action)
        {
            // With a null action, nothing is read and the reader's position is unchanged.
            if (action is null)
            {
                return;
            }
            IEnumerable<XmlNode> items = reader.ReadChildElements();
            ForEach(items, action);
        }
    }
}
