/*
 * Saves objects to XML files and loads them back with XmlSerializer, and converts single XmlNodes
 * or node lists into typed objects. That conversion goes through JSON: Newtonsoft turns the node
 * into JSON text, which is then deserialized into the target type. LoadFromXml2 also walks the
 * loaded object along the element tree after deserializing.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
namespace DALMELIO.Framework
{
    public static class XmlHelper
    {


        /// <summary>
        /// 保存xml文档
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="file"></param>
        public static void SaveToXml(object obj, string file)
        {
            // Ensures the target directory exists before writing.
            GFileHelper.DirectoryCreate(Path.GetDirectoryName(file), 5);
            // The serializer is built from the runtime type of obj, so a derived object is written
            // with its own type's layout.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            // Any existing file is deleted first, and FileMode.Create then writes a fresh one.
            if (File.Exists(file)) File.Delete(file);
            using (Stream stream = new FileStream(@file, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                //序列化对象
                serializer.Serialize(stream, obj);
            }
        }
        /// <summary>
        /// 读取xml文档
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static T LoadFromXml<T>(string file) where T : class, new()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            if (!File.Exists(file)) throw new Exception($"文件不存在[{file}]");
            // CheckCharacters = false lets the reader accept characters outside the XML character
            // range instead of throwing on them.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                CheckCharacters = false
            };
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                return serializer.Deserialize(reader) as T;
            }
        }

        /// <summary>
        /// 读取xml文档
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static T LoadFromXml2<T>(string file) where T : class, new()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            if (!File.Exists(file)) throw new Exception($"文件不存在[{file}]");
            using (Stream stream = File.OpenRead(file))
            {
                // An empty file returns a new default T instead of a deserialization error.
                if (stream.Length <= 0)
                {
                    return new T();
                }
                T model = serializer.Deserialize(stream) as T;
                // The file is parsed a second time into an XmlDocument so that ReadNodeValidators
                // can walk its elements alongside the model.
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                ReadNodeValidators(doc.DocumentElement, model);
                return model;
            }
        }

        /// <summary>
        /// 按节点递归遍历对象属性
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="obj"></param>
        private static void ReadNodeValidators(XmlElement ele, object obj)
        {
            // Walks the element tree and the object graph together. For each child element it
            // looks up a property of the same name, reads its value, and recurses into that value.
            // It skips indexers and stops along a path when no property matches or the value is
            // null. It assigns nothing, so its only effect is running the property getters along
            // those paths.
            if (obj == null) return;
            foreach (XmlNode node in ele.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    var p = obj?.GetType()?.GetProperty(node.Name);
                    // For the element path Root/Item/Name on a model, this reads model.Item and
                    // then, on that value, Item.Name.
                    ReadNodeValidators(node as XmlElement, p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(obj) : null);
                }
            }
        }
        /// <summary>
        /// 读取xml节点至对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node"></param>
        /// <returns></returns>
        public static T LoadFromXmlNode<T>(XmlNode node) where T : class
        {
            return Create<T>(node);
        }
        /// <summary>
        /// 读取xml节点列表至对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nodelist"></param>
        /// <returns></returns>
        public static ObservableCollection<T> LoadFromXmlNodeList<T>(XmlNodeList nodelist) where T : class, new()
        {
            return CreateObservableCollection<T>(nodelist);
        }

        /// <summary>
        /// 从XmlNode反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node"></param>
        /// <returns></returns>
        public static T Create<T>(XmlNode node) where T : class
        {
            // omitRootObject = true drops the node's own element name, so <Row><Id>1</Id></Row>
            // becomes {"Id":"1"} before deserialization into T. Attributes arrive as "@name" keys,
            // and a child element that occurs once becomes an object rather than an array.
            return JsonHelper.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeXmlNode(node, Newtonsoft.Json.Formatting.None, true));
        }
        public static ObservableCollection<T> CreateObservableCollection<T>(XmlNodeList nodelist) where T : class,new()
        {
            ObservableCollection<T> collection = new ObservableCollection<T>();
            // Converts each node on its own and keeps the node-list order.
            foreach (XmlNode node in nodelist)
            {
                collection.Add(LoadFromXmlNode<T>(node));
            }
            return collection;
        }

        /// <summary>
        /// 从XmlNodeList反序列化到G7TableCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nodelist"></param>
        /// <returns></returns>
        public static G7TableCollection<T> CreateG7TableCollection<T>(XmlNodeList nodelist) where T : class, new()
        {
            // Builds the same per-node conversion into a G7TableCollection instead of an
            // ObservableCollection.
            G7TableCollection<T> collection = new G7TableCollection<T>();
            foreach (XmlNode node in nodelist)
            {
                collection.Add(LoadFromXmlNode<T>(node));
            }
            return collection;
        }
    }
}
