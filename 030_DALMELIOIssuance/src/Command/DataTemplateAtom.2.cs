/*
 * Renders the Razor template at WorkDir/Source against the shared model's document, wrapped in a
 * CachedTemplateModel, and writes the output as UTF-8 to WorkDir/Dest, replacing any existing
 * file. Failures are logged through Error and shown in a dialog. The file also defines
 * DataTemplateModel, a DataModel that writes each value read to the console and is used as the
 * template model by DataTemplate2Atom.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.RazorEngine.Helper;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 基于模板根据接口信息生成XML
    /// </summary>
    public class DataTemplateAtom : Atom
    {
        public DataTemplateAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            try
            {
                // The template sees the document returned by Model.GDoc(), so values earlier steps
                // stored in Model are visible to it.
                CachedTemplateModel<XmlDocument> model = new CachedTemplateModel<XmlDocument>(Model.GDoc());

                var file = RazorEngineHelper.RunCompile(System.IO.Path.Combine(WorkDir, Source), Encoding.UTF8, model);

                var dest = System.IO.Path.Combine(WorkDir, Dest);
                if (System.IO.File.Exists(dest))
                {
                    System.IO.File.Delete(dest);
                }
                System.IO.File.WriteAllText(dest, file, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                MessageInfo.ShowFailInfo("RazorEngineHelper Error: 生成接口文件失败！失败文件：" + Dest);
                return false;
            }
        }
        public override string Type()
        {
            return "DataTemplate";
        }
    }
    /// <summary>
    /// Data model used when templates are rendered: every value read is echoed to the console, and
    /// models derived from it stay of this type so that echoing continues down the tree.
    /// </summary>
    public class DataTemplateModel : DataModel
    {
        public override object GetValue(string item, string propertyName = null, BaseDataModel destModel = null, string evalpath = null)
        {
            var result = base.GetValue(item, propertyName, destModel, evalpath);
            // ToSafeString is used so a null value can still be printed.
            Console.WriteLine("读取结点：" + item + ";  值：" + result.ToSafeString());
            return result;
        }
        /// <summary>
        /// Both overrides return DataTemplateModel, so child models created through GetNewModel
        /// keep this logging behaviour.
        /// </summary>
        public override BaseDataModel GetNewModel(string path = null)
        {
            return new DataTemplateModel(path);
        }
        public override BaseDataModel GetNewModel(XmlNode node)
        {
            return new DataTemplateModel(node);
        }
        public DataTemplateModel(string path = null)
            : base(path)
        {

        }

        public DataTemplateModel(XmlNode node)
            : base(node)
        {

        }

        /// <summary>
        /// Returns one model per node matching path; the search starts at this model's node and,
        /// only when nothing matches there, is repeated from the node returned by GNode(). Each
        /// result is built from the element's XPath, not from the element itself.
        /// </summary>
        public List<BaseDataModel> GetModels(string path)
        {
            var list = new List<BaseDataModel>();
            var nodes = this.Node.SelectNodes(path);

            if (nodes.Count == 0)
            {
                nodes = this.GNode().SelectNodes(path);
            }

            // The loop casts every match to XmlElement, so the path must select elements only.
            foreach (XmlElement element in nodes)
            {
                list.Add(GetNewModel(element.GetXPath()));
            }

            return list;
        }
    }

}
