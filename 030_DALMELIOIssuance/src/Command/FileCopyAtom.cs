/*
 * Copies one file inside WorkDir from Source to Dest, overwriting the target. When the primary
 * file is missing, it falls back to the optional SecondSource attribute.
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
    /// 文件拷贝原子类
    /// </summary>
    public class FileCopyAtom : Atom
    {
        /// <summary>
        /// 备选源属性
        /// </summary>
        public string SecondSource { get; set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public FileCopyAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
            // XmlElement.GetAttribute returns an empty string when the attribute is absent, and
            // the IsNullOrEmpty test in Execute treats that as having no fallback.
            this.SecondSource = (conf as XmlElement).GetAttribute("SecondSource");
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                if (File.Exists(Path.Combine(this.WorkDir, this.Source)))
                {
                    FileHelper.Copy(Path.Combine(this.WorkDir, this.Source), Path.Combine(this.WorkDir, this.Dest), true);
                    return true;
                }
                else if (!string.IsNullOrEmpty(SecondSource) && File.Exists(Path.Combine(this.WorkDir, SecondSource)))
                {
                    FileHelper.Copy(Path.Combine(this.WorkDir, SecondSource), Path.Combine(this.WorkDir, this.Dest), true);
                    return true;
                }
                else
                {
                    // When neither file exists, the message names only Source and the atom returns
                    // false without throwing. Copy exceptions are caught below and also give
                    // false.
                    MessageInfo.ShowFailInfo("FileCopy Error: 复制文件失败！" + Source + " 文件不存在！");
                    return false;
                }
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
            return "FileCopy";
        }
    }
}
