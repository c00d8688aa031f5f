/*
 * Validates the file at Dest against the schema at Source, both under WorkDir, through
 * XmlHelper.CheckXmlValidate. On failure it shows a message and keeps a copy of the failing file.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// XML检验XSD文件原子类
    /// </summary>
    public class XsdValidateAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public XsdValidateAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {

        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            string message = string.Empty;
            bool flag = XmlHelper.CheckXmlValidate(Path.Combine(this.WorkDir, this.Dest), Path.Combine(this.WorkDir, this.Source), ref message);
            if (!flag)
            {
                Error(message);
                MessageInfo.ShowFailInfo("CheckXmlValidate Error: 校验XSD文件失败！失败文件：" + this.Dest);
                // File.Copy without overwrite throws if the target exists, so any earlier TEST.xml
                // is deleted first. The copy of Dest then stays in WorkDir as TEST.xml.
                if (File.Exists(Path.Combine(this.WorkDir, "TEST.xml")))
                {
                    File.Delete(Path.Combine(this.WorkDir, "TEST.xml"));
                }

                File.Copy(Path.Combine(this.WorkDir, this.Dest), Path.Combine(this.WorkDir, "TEST.xml"));
            }
            // The validation result is returned unchanged; exceptions from the delete or the copy
            // are not caught here.
            return flag;
        }
        /// <summary>
        /// 原子类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "XsdValidate";
        }
    }
}
