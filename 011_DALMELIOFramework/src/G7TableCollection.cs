/*
 * An observable list of rows that writes and reads itself as XML. It carries four toolbar-button
 * flags as attributes on its own element and writes one child element per item. Flags are written
 * only when they differ from their initial values, and reading falls back on those same values
 * when an attribute is missing. Items are serialized by their runtime type and read back with a
 * serializer built from GetItemType().
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public class G7TableCollection<T> : ObservableCollection<T>, IXmlSerializable
    {
        public bool ButtonAdd { get; set; } = true;
        public bool ButtonAddChild { get; set; } = true;
        public bool ButtonDelete { get; set; } = true;
        public bool ButtonDefault { get; set; } = false;

        private readonly XmlSerializerNamespaces EmptyXmlSerializerNamespace = new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName("") });    // 去除默认的xmlns:xsd和xmlns:xsi两个名称空间
        public XmlSchema GetSchema()
        {
            // Null is the value IXmlSerializable expects when no schema is supplied.
            return null;
        }
        public void ReadXml(XmlReader reader)
        {
            XmlDocument doc = new XmlDocument();
            // ReadOuterXml consumes the whole element, leaving the reader after it as the outer
            // serializer needs, and gives the attributes and children in one document.
            doc.LoadXml(reader.ReadOuterXml());
            // The fallback argument matches each property's initial value, so omitted attributes
            // restore the defaults that WriteXml left out.
            ButtonAdd = doc.DocumentElement.GetAttribute("ButtonAdd").ToSafeBoolean(true);
            ButtonAddChild = doc.DocumentElement.GetAttribute("ButtonAddChild").ToSafeBoolean(true);
            ButtonDelete = doc.DocumentElement.GetAttribute("ButtonDelete").ToSafeBoolean(true);
            ButtonDefault = doc.DocumentElement.GetAttribute("ButtonDefault").ToSafeBoolean(false);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // A new serializer is built for each child node. The dynamic cast lets Add(T) bind
                // at run time to the deserialized object.
                this.Add((dynamic)new XmlSerializer(this.GetItemType()).Deserialize(new XmlNodeReader(node)));
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only non-default flags are written: ButtonAdd, ButtonAddChild and ButtonDelete when
            // false, and ButtonDefault when true.
            if (!ButtonAdd) writer.WriteAttributeString("ButtonAdd", ButtonAdd.ToString());
            if (!ButtonAddChild) writer.WriteAttributeString("ButtonAddChild", ButtonAddChild.ToString());
            if (!ButtonDelete) writer.WriteAttributeString("ButtonDelete", ButtonDelete.ToString());
            if (ButtonDefault) writer.WriteAttributeString("ButtonDefault", ButtonDefault.ToString());
            foreach (var item in this)
            {
                XmlDocument doc = new XmlDocument();
                using (var stringWriter = new System.IO.StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(stringWriter))
                    {
                        // item.GetType() is used so that subclasses keep their own element name
                        // and fields.
                        new XmlSerializer(item.GetType()).Serialize(xmlWriter, item, EmptyXmlSerializerNamespace);
                        doc.LoadXml(stringWriter.ToString());
                        // Only the root element of the serialized item is copied into the outer
                        // writer, so anything before it in the string stays out.
                        doc.DocumentElement.WriteTo(writer);
                    }
                }
            }
        }
    }
}
