/*
 * A DataModel variant that writes a debug log line for every value it reads. The two GetNewModel
 * overrides create child models of the same type, so reads through derived models are logged too.
 * GetModels builds such child models from the nodes that an XPath selects.
 */
using System;
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System.Collections.Generic;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 数据模板模型
    /// </summary>
    public class DataTemplateModel : DataModel
    {
        /// <summary>
        /// 重写读取数据方法
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        /// <param name="destModel"></param>
        /// <param name="evalpath"></param>
        /// <returns></returns>
        public override object GetValue(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            // The base lookup does the work; the logging only wraps it, and the value is returned
            // unchanged.
            var ret = base.GetValue(item, propertyName, destModel, evalpath);
            GEB7Logger.Debug("读取结点：" +item+";  值：" + ret.ToSafeString());
            return ret;
           
        }
        /// <summary>
        /// 创建新模型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override BaseDataModel GetNewModel(string path = null)
        {
            return new DataTemplateModel(path);
        }
        /// <summary>
        /// 创建新模型
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override BaseDataModel GetNewModel(XmlNode node)
        {
            return new DataTemplateModel(node);
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="path"></param>
        public DataTemplateModel(string path = null) :
            base(path)
        {

        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="node"></param>
        public DataTemplateModel(XmlNode node) : base(node)
        {
        }
        /// <summary>
        /// 返回模型集
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<BaseDataModel> GetModels(string path)
        {
            var list = new List<BaseDataModel>();

            // The query runs against this model's own Node first. Only when it matches nothing is
            // it repeated on the node returned by GNode().
            var nodes = this.Node.SelectNodes(path);
            if (nodes.Count == 0)
            {
                nodes = this.GNode().SelectNodes(path);
            }
            
            // Each match must be an element, because the foreach casts to XmlElement; a selected
            // attribute or text node would throw InvalidCastException. Children are built from the
            // element's XPath string through the path constructor, not from the node itself.
            foreach (XmlElement node in nodes)
            {
                list.Add(this.GetNewModel(node.GetXPath()));
            }
            return list;
        }
    }
}
