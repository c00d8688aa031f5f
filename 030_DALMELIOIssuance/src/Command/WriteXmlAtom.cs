using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 写XML原子类
    /// </summary>
    public class WriteXmlAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public WriteXmlAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {

                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 类型名
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            // The type name follows the pattern of every atom here: the class name without the
            // Atom suffix.
            return "WriteXml";
        }
    }
}
