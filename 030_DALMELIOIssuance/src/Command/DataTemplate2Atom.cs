/*
 * Produces an interface XML file from a template. When Source names an existing file under WorkDir
 * it is rendered with RazorEngineHelper; otherwise the path goes to XSDHelper.RunConvert. The
 * resulting text is written to Dest. A fresh DataTemplateModel, whose value reads are logged,
 * feeds either generator.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.RazorEngine.Helper;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 数据模板2原子类
    /// </summary>
    public class DataTemplate2Atom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public DataTemplate2Atom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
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
                DataTemplateModel datamodel = new DataTemplateModel();
                string filePath = Path.Combine(this.WorkDir, this.Source);
                string xml = null;
                // A Source path that does not resolve to an existing file takes the XSD conversion
                // route instead of the Razor one.
                if (File.Exists(filePath))
                {
                    xml = RazorEngineHelper.RunCompile(filePath, Encoding.UTF8, datamodel);
                }
                else
                {
                    xml = XSDHelper.RunConvert(filePath, datamodel);
                }
                // Null or empty output counts as failure: the user sees a message naming Dest and
                // nothing is written, so any older Dest file survives.
                if (string.IsNullOrEmpty(xml))
                {
                    Error("生成接口文件失败,失败文件：" + this.Dest);
                    MessageInfo.ShowFailInfo("生成接口文件失败！失败文件："+ this.Dest);
                    return false;
                }

                var outfilename = Path.Combine(this.WorkDir, this.Dest);
                if (File.Exists(outfilename))
                {
                    // The old output is removed before writing; File.WriteAllText with
                    // Encoding.UTF8 writes a byte order mark at the start.
                    File.Delete(outfilename);
                }
                File.WriteAllText(outfilename, xml, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                MessageInfo.ShowFailInfo("RazorEngineHelper Error: 生成接口文件失败！失败文件：" + Dest);
                return false;
            }
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "DataTemplate2";
        }
    }
}
