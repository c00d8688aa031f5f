/*
 * Gives dictionaries XML serialization by copying their entries into a list of Pair structs, which
 * XmlSerializer can handle, and serializing that list. SerializableDictionary plugs these static
 * helpers into IXmlSerializable and reads and writes through its own entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALMELIO.Framework {
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.Collections.Generic;
    using System.Xml.Serialization;


    public class XmlSerializerForDictionary {
        public static void WriteXml<TKey, TValue>(XmlWriter writer, IDictionary<TKey, TValue> dict) {
            List<Pair<TKey, TValue>> keyValueBuffer = new List<Pair<TKey, TValue>>(dict.Count);
            foreach (KeyValuePair<TKey, TValue> pair in dict) {
                keyValueBuffer.Add(new Pair<TKey, TValue>(pair));
            }

            // The serializer is built from the list's runtime type, so key and value types are
            // fixed by the generic arguments.
            XmlSerializer keyValueBufferSerializer = new XmlSerializer(keyValueBuffer.GetType());
            keyValueBufferSerializer.Serialize(writer, keyValueBuffer);
        }

        public static void ReadXml<TKey, TValue>(XmlReader reader, IDictionary<TKey, TValue> dict) {
            // The first Read steps past the dictionary's own start element to the list element.
            // The last Read steps past the dictionary's end element, leaving the reader after the
            // dictionary.
            reader.Read();
            XmlSerializer serializer = new XmlSerializer(typeof(List<Pair<TKey, TValue>>));
            List<Pair<TKey, TValue>> dict1 = (List<Pair<TKey, TValue>>)serializer.Deserialize(reader);
            foreach (Pair<TKey, TValue> item in dict1) {
                // Entries are added to whatever the dictionary already holds; a key that is
                // already present makes Dictionary.Add throw.
                dict.Add(item.Key, item.Value);
            }
            reader.Read();
        }

        // Helper class, since KeyValuePair does not provide default constructor.
        public struct Pair<TKey, TValue> {
            public TKey Key;
            public TValue Value;
            public Pair(KeyValuePair<TKey, TValue> pair)
                : this() {
                this.Key = pair.Key;
                this.Value = pair.Value;
            }
        };
    }

    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable {
        #region IXmlSerializable Members

        public virtual void WriteXml(XmlWriter writer) {
            XmlSerializerForDictionary.WriteXml(writer, this);
        }

        public virtual void ReadXml(XmlReader reader) {
            XmlSerializerForDictionary.ReadXml(reader, this);
        }

        public virtual XmlSchema GetSchema() {
            // No schema is supplied for this type.
            return null;
        }

        #endregion
    }
}
