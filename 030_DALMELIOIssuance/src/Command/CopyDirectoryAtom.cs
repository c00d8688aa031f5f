using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 文件夹拷贝原子类
    /// </summary>
    public class CopyDirectoryAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public CopyDirectoryAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {

        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // There is no try/catch, so a failed copy reaches the caller as an exception rather
            // than as false.
            Core.Util.FileHelper.CopyDirectory(Path.Combine(this.WorkDir, this.Source), Path.Combine(this.WorkDir, this.Dest));
            return true;
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "CopyDirectory";
        }
    }
}
