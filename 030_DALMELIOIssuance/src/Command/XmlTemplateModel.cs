using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 数据模板模型: the project document handed to a DataTemplate's Razor template as Model.
    /// </summary>
    public class XmlTemplateModel<T> where T : XmlNode
    {
        public XmlTemplateModel(T data)
        {
            Data = data;
        }

        /// <summary>
        /// 模板数据
        /// </summary>
        public T Data { get; private set; }

        /// <summary>
        /// The attribute (Value by default) of the first node at the XPath, from the document element; empty when
        /// there is none.
        /// </summary>
        public string GetValue(string xpath, string attr = "Value")
        {
            var root = Data is XmlDocument doc ? doc.DocumentElement : (XmlNode)Data;
            return (root?.SelectSingleNode(xpath) as XmlElement)?.GetAttribute(attr) ?? string.Empty;
        }
    }
}
