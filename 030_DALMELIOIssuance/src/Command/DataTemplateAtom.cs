/*
 * Renders the Razor template at Source, resolved against WorkDir, with the document returned by
 * Model.GDoc() wrapped in an XmlTemplateModel. It writes the result to Dest as UTF-8 text,
 * replacing any earlier file.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 数据模板原子类
    /// </summary>
    public class DataTemplateAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public DataTemplateAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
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
                var datamodel = new XmlTemplateModel<XmlDocument>(this.Model.GDoc());
                // Unlike DataTemplate2Atom, this code does not check the returned text for
                // emptiness, so it is written as is.
                string xml = Core.RazorEngine.Helper.RazorEngineHelper.RunCompile(Path.Combine(this.WorkDir, this.Source),Encoding.UTF8, datamodel);
                var outfilename = Path.Combine(this.WorkDir, this.Dest);
                if (File.Exists(outfilename))
                {
                    File.Delete(outfilename);
                }
                File.WriteAllText(outfilename, xml, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from compiling, deleting or writing lands here, shows a failure
                // message naming Dest, and returns false.
                Error(ex.Message);
                MessageInfo.ShowFailInfo("RazorEngineHelper Error: 生成接口文件失败！失败文件：" + Dest);
                return false;
            }
        }
        /// <summary>
        /// 原子类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "DataTemplate";
        }
    }
}
