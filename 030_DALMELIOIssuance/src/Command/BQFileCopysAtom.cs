/*
 * Copies groups of files inside the work directory. Each BQItem child of the atom's config node
 * holds FileCopy children, and every one is copied from its Source to its Dest, both resolved
 * against WorkDir, overwriting any existing target. Any exception ends the run early and yields
 * false.
 */
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 部份清单复制文件原子类
    /// </summary>
    public class BQFileCopysAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public BQFileCopysAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // One try covers every group, so files copied before a failure stay in place and the
            // remaining entries are skipped.
            try
            {
                foreach (XmlNode node in this.Config.SelectNodes("BQItem"))
                {
                    foreach (XmlNode fnode in node.SelectNodes("FileCopy"))
                    {
                        FileHelper.Copy(Path.Combine(this.WorkDir, fnode.GetValue("Source")), Path.Combine(this.WorkDir, fnode.GetValue("Dest")),  true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 原子类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "BQFileCopys";
        }
    }
}
