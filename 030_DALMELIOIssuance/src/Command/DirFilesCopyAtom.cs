using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 一次文件夹复制
    /// </summary>
    public class DirFilesCopyAtom : Atom
    {
        public DirFilesCopyAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }
        public override bool Execute()
        {
            try
            {
                if (!Directory.Exists(System.IO.Path.Combine(WorkDir, Source)))
                {
                    MessageInfo.ShowFailInfo("FileCopy Error: 复制文件集失败！失败文件：" + Source + " 不存在！");
                    return false;
                }

                DataModel model = new DataModel(Config);
                var destFile = model.GetValueAsString("DestFile");
                // SourceFile is the search pattern and the search covers every subfolder under
                // Source.
                var files = Directory.GetFiles(System.IO.Path.Combine(WorkDir, Source), model.GetValueAsString("SourceFile"), SearchOption.AllDirectories);

                foreach (var file in files)
                {
                    // The source folder's path relative to Source is rebuilt under Dest, so the
                    // tree shape is kept; for example WorkDir\A\x\f.xml with Source "A" and Dest
                    // "B" lands in WorkDir\B\x\f.xml.
                    var filePath = System.IO.Path.GetDirectoryName(file).Trim('\\');
                    filePath = System.IO.Path.Combine(WorkDir, model.GetValueAsString("Dest").Trim('\\'), filePath.Replace(System.IO.Path.Combine(WorkDir, Source).Trim('\\'), "").Trim('\\'));
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // With DestFile set, every matched file in one folder is written to that same
                    // name, so only the last copy per folder survives.
                    if (!string.IsNullOrEmpty(destFile))
                    {
                        System.IO.File.Copy(file, System.IO.Path.Combine(filePath, destFile), true);
                    }
                    else
                    {
                        System.IO.File.Copy(file, System.IO.Path.Combine(filePath, System.IO.Path.GetFileName(file)), true);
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

        public override string Type()
        {
            return "DirFilesCopy";
        }
    }
}
