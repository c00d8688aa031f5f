/*
 * Checks an XML file against an XSD file and wraps XmlSerializer for objects and strings.
 * CheckXmlValidate reads the whole document through a validating reader whose callback appends
 * every reported warning and error to the static lastError, then throws one exception listing
 * them. That field is shared by all calls and cleared at the start of each. XmlSerializer returns
 * indented UTF-8 text and rethrows failures after logging, whereas DESerializer logs and returns
 * null.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public class XmlSchemaHelper
    {
        private static string lastError;
        public static void CheckXmlValidate(string xml, string schema)
        {
            lastError = string.Empty;
            if (!File.Exists(xml))
                throw new Exception("XML文件不存在！");

            if (!File.Exists(schema))
                throw new Exception("XSD文件不存在！");

            ServiceManager.LoggerFacade.Debug(string.Format("开始XSD校验：[{0}][{1}]", xml, schema));

            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // A null namespace makes the set use the schema's own targetNamespace.
            schemaSet.Add(null, schema);
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                CheckCharacters = false
            };
            // With a handler attached, validation problems go to the callback instead of throwing,
            // so reading continues and all of them are collected; malformed XML still throws from
            // Read.
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventCallBack);
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = schemaSet;
            // Reading every node to the end is what drives the validation.
            using (XmlReader reader = XmlReader.Create(xml, settings))
            {
                while (reader.Read()) ;
            }

            // Any collected message fails the check, warnings included.
            if (!string.IsNullOrEmpty(lastError))
            {
                throw new Exception(string.Format("XSD校验未通过[{0}]：{1}", Path.GetFileName(xml), lastError));
            }

            ServiceManager.LoggerFacade.Debug(string.Format("XSD校验{0}=>{1}：成功", Path.GetFileName(schema), Path.GetFileName(xml)));
        }

        private static void ValidationEventCallBack(object sender, ValidationEventArgs e)
        {
            try
            {
                if (e.Severity == XmlSeverityType.Warning)
                {
                    // Messages are joined with no separator, e.g. 警告：A followed by Err:B gives
                    // 警告：AErr:B.
                    lastError += "警告：" + e.Message;
                }
                else
                {
                    lastError += "Err:" + e.Message;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        /// <summary>
        /// XML对象序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string XmlSerializer<T>(T obj)
        {
            try
            {
                if (obj == null) throw new ArgumentNullException("obj");
                XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                using (var ms = new MemoryStream())
                {
                    using (var xsw = new XmlTextWriter(ms, Encoding.UTF8))
                    {
                        xsw.Formatting = Formatting.Indented;
                        mySerializer.Serialize(xsw, obj);
                        // Rewinds so the reader returns everything the serializer wrote.
                        ms.Position = 0;
                        var sr = new StreamReader(ms);
                        string str = sr.ReadToEnd();
                        sr.Dispose();
                        ms.Dispose();
                        return str;
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error("XmlSerializer ：" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// XML字符串反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public static T DESerializer<T>(string strXML) where T : class
        {
            try
            {
                using (var sr = new StringReader(strXML))
                {
                    var xmldes = new XmlSerializer(typeof(T));
                    // as T gives null for a result of another type, so null means either that case
                    // or a logged failure.
                    return xmldes.Deserialize(sr) as T;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error("DESerializer ：" + ex.Message);
                return null;
            }
        }
    }
}
