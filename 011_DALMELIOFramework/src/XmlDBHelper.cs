using System.Xml.Serialization;
using System.IO;

namespace DALMELIO.Framework
{
    /// <summary>
    /// XML 数据库助手类
    /// </summary>
    public static class XmlDBHelper
    {
        /// <summary>
        /// 将对象序列化为 XML 文件
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="file">目标 XML 文件路径</param>
        public static void SaveToXml(object obj, string file)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
            using (Stream fStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None)) //创建对象
            {
                xmlSerializer.Serialize(fStream, obj);//序列化
            }
        }

        /// <summary>
        /// 读取 XML 文件
        /// </summary>
        /// <typeparam name="T">具体 XML 对应的泛型类型</typeparam>
        /// <param name="file">XML 文件路径</param>
        /// <returns>返回对应的对象 ，读取失败则返回 其type的默认值</returns>
        public static T LoadFromXml<T>(string file)
        {
            T t;
            t = default(T);
            if (File.Exists(file))
            {
                using (Stream stream = File.OpenRead(file))
                {
                    if(stream.Length > 0)
                        t = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            return t;
        }
    }
}
