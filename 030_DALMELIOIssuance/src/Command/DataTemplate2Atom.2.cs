/*
 * Produces an interface file at WorkDir/Dest from the Source path. If Source names an existing
 * file it is compiled as a Razor template against a DataTemplateModel, which echoes every value it
 * reads to the console; otherwise the path is handed to XSDHelper.RunConvert with the same model.
 * An empty result fails the step, and any exception is logged through Error and shown in a dialog.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.RazorEngine.Helper;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 基于模板根据接口信息生成XML
    /// </summary>
    public class DataTemplate2Atom : Atom
    {
        public DataTemplate2Atom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            try
            {
                DataTemplateModel model = new DataTemplateModel();

                var temPath = System.IO.Path.Combine(WorkDir, Source);
                var file = string.Empty;

                // The branch depends only on whether WorkDir/Source exists as a file; a missing
                // path is not an error here but goes to the XSD conversion.
                if (File.Exists(temPath))
                {
                    file = RazorEngineHelper.RunCompile(temPath, Encoding.UTF8, model);
                }
                else
                {
                    file = XSDHelper.RunConvert(temPath, model);
                }

                // A null or empty output counts as failure and leaves any existing Dest file
                // untouched.
                if (string.IsNullOrEmpty(file))
                {
                    Error("生成接口文件失败,失败文件：" + Dest);
                    MessageInfo.ShowFailInfo("生成接口文件失败！失败文件：" + Dest);
                    return false;
                }



                // The old file is removed before writing, and the text is written as UTF-8.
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
            return "DataTemplate2";
        }
    }
}
