using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 文件夹删除原子类
    /// </summary>
    public class FolderDeleteAtom : Atom
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public FolderDeleteAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // With an empty Dest, Path.Combine yields WorkDir itself, so the whole working folder
            // is the target. Exceptions are not caught here.
            return Core.Util.FileHelper.DelFolder(Path.Combine(this.WorkDir, this.Dest));
        }
        /// <summary>
        /// 原子类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "FolderDelete";
        }
    }
}
