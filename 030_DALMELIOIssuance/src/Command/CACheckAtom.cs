using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// CA检查原子类
    /// </summary>
    public class CACheckAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public CACheckAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            return true;
        }
        /// <summary>
        /// 类型名
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            // The type name follows the pattern of every atom here: the class name without the
            // Atom suffix.
            return "CACheck";
        }
    }
}
