using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.RazorEngine.Helper
{
    /// <summary>
    /// Builds an interface XML from its schema when no Razor template is given: the schema beside the path
    /// (same name, .xsd) is walked from its root element, and every attribute is filled from the model node at
    /// the same element path (relative to the model's node) and of the same name.
    /// </summary>
    public static class XSDHelper
    {
        /// <summary>
        /// Returns the XML text, or null when there is no schema.
        /// </summary>
        public static string RunConvert(string filePath, BaseDataModel model)
        {
            var xsd = Path.ChangeExtension(filePath, ".xsd");
            if (!File.Exists(xsd))
            {
                return null;
            }
            var set = new XmlSchemaSet();
            using (var reader = XmlReader.Create(xsd))
            {
                set.Add(null, reader);
            }
            set.Compile();
            var root = set.GlobalElements.Values.Cast<XmlSchemaElement>().FirstOrDefault();
            if (root == null)
            {
                return null;
            }
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            doc.AppendChild(Build(doc, root, model.Node, root.Name));
            // OuterXml keeps the utf-8 declaration (a StringWriter would declare utf-16), as the atom writes UTF-8.
            return doc.OuterXml;
        }

        private static XmlElement Build(XmlDocument doc, XmlSchemaElement schema, XmlNode data, string path)
        {
            var element = doc.CreateElement(schema.QualifiedName.Name);
            var source = data?.SelectSingleNode(path) as XmlElement ?? (data as XmlElement)?.SelectSingleNode(schema.QualifiedName.Name) as XmlElement;
            var type = schema.ElementSchemaType as XmlSchemaComplexType;
            if (type == null)
            {
                element.InnerText = source?.InnerText ?? string.Empty;
                return element;
            }
            foreach (XmlSchemaAttribute attr in type.AttributeUses.Values)
            {
                element.SetAttribute(attr.QualifiedName.Name, source != null && source.HasAttribute(attr.QualifiedName.Name) ? source.GetAttribute(attr.QualifiedName.Name) : attr.DefaultValue ?? string.Empty);
            }
            if (type.ContentTypeParticle is XmlSchemaGroupBase group)
            {
                foreach (var child in group.Items.OfType<XmlSchemaElement>())
                {
                    element.AppendChild(Build(doc, child, data, path + "/" + child.QualifiedName.Name));
                }
            }
            return element;
        }
    }
}
