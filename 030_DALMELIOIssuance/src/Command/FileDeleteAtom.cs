/*
 * Deletes the file named by Dest under WorkDir and reports success.
 */
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 文件删除原子类
    /// </summary>
    public class FileDeleteAtom : Atom
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public FileDeleteAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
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
                // File.Delete does not throw when the file itself is absent, so a missing Dest
                // still returns true. A missing directory, a locked file or denied access throws,
                // and the catch turns that into false.
                File.Delete(Path.Combine(this.WorkDir, this.Dest));
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "FileDelete";
        }
    }
}
