/*
 * Extends XmlTextReader so that, while reading forward, it keeps the chain of element names from
 * the root to the current element. Read updates that name list on each element or end-element
 * node. The XPath property builds a path string from the list on demand, so it reflects the node
 * most recently returned by Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace DALMELIO.Framework
{
    public class FastXPathReader : XmlTextReader
    {
        /// <summary>
        /// Holds one name per open level, root first; its length follows the reader's depth.
        /// </summary>
        private List<String> PositionTracker = new List<String>();
        /// <summary>
        /// Reused by the XPath getter rather than creating a new builder on every call.
        /// </summary>
        private StringBuilder XPathBuilder = new StringBuilder();

        public FastXPathReader(System.IO.Stream input) : base(input) { }
        public FastXPathReader(string url) : base(url) { }
        public FastXPathReader(System.IO.TextReader input) : base(input) { }
        protected FastXPathReader(XmlNameTable nt) : base(nt) { }
        public FastXPathReader(System.IO.Stream input, XmlNameTable nt) : base(input, nt) { }
        public FastXPathReader(string url, System.IO.Stream input) : base(url, input) { }
        public FastXPathReader(string url, System.IO.TextReader input) : base(url, input) { }
        public FastXPathReader(string url, XmlNameTable nt) : base(url, nt) { }
        public FastXPathReader(System.IO.TextReader input, XmlNameTable nt) : base(input, nt) { }
        public FastXPathReader(System.IO.Stream xmlFragment, XmlNodeType fragType, XmlParserContext context) : base(xmlFragment, fragType, context) { }
        public FastXPathReader(string url, System.IO.Stream input, XmlNameTable nt) : base(url, input, nt) { }
        public FastXPathReader(string url, System.IO.TextReader input, XmlNameTable nt) : base(url, input, nt) { }
        public FastXPathReader(string xmlFragment, XmlNodeType fragType, XmlParserContext context) : base(xmlFragment, fragType, context) { }

        public override bool Read()
        {
            Boolean DidRead = base.Read();

            if (DidRead)
            {
                if (this.NodeType == XmlNodeType.Document || this.NodeType == XmlNodeType.Element)
                {
                    // A sibling at a depth already in the list overwrites the last entry. This
                    // also covers empty elements such as <b/>, which produce no EndElement. For
                    // <a><b/><c/></a> the list goes [a], then [a,b], then [a,c]. When the list
                    // length equals the depth, the element is one level deeper and is appended.
                    if ((PositionTracker.Count >= this.Depth && this.Depth != 0) && PositionTracker.Count != 0)
                    {
                        if (PositionTracker.Count > this.Depth)
                        {
                            PositionTracker[PositionTracker.Count - 1] = this.Name;
                        }
                        else
                        {
                            PositionTracker.Add(this.Name);
                        }
                    }
                    else
                    {
                        PositionTracker.Add(this.Name);
                    }
                }
                else if (this.NodeType == XmlNodeType.EndElement)
                {
                    // The root name is never removed, so after the closing root tag the list still
                    // holds [a].
                    if (PositionTracker.Count > 1)
                    {
                        PositionTracker.RemoveAt(PositionTracker.Count - 1);
                    }
                }
            }

            return DidRead;
        }

        public String XPath
        {
            get
            {
                // Clearing the builder stops earlier results from piling up. A leading slash plus
                // one slash per name gives a doubled start: [a,c] becomes //a/c.
                XPathBuilder.Length = 0;
                XPathBuilder.Append("/");
                for (int x = 0; x < PositionTracker.Count; x++)
                {
                    XPathBuilder.Append("/" + PositionTracker[x]);
                }
                return XPathBuilder.ToString();
            }
        }

    }
}
