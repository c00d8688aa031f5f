/*
 * Defines the abstract step type that BidFileGenerator builds from XML configuration nodes, plus
 * concrete steps that copy files, delete files or folders, validate XML, zip a folder and record
 * machine details. Each step receives its configuration node, the shared data model and the
 * working directory, and reads its Source and Dest attributes once at construction. Execute
 * resolves those relative paths against WorkDir and reports success as a bool, which the generator
 * uses to decide whether to continue with the next step. Most steps catch exceptions and return
 * false, but FolderDeleteAtom, XsdValidateAtom, ZipAtom and ComputerInfoAtom have no try/catch, so
 * their exceptions reach the caller.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Server.Host.PackageManagement;
using DALMELIO.Issuance.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Xml;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core;
using DALMELIO.Core.Util;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// Subclasses must keep a public constructor taking (XmlNode, BaseDataModel, string) and be
    /// named after their configuration tag plus "Atom", because CreateAtom finds and builds them by
    /// reflection with exactly those arguments.
    /// </summary>
    public abstract class Atom
    {
        /// <summary>
        /// Returning false makes CreateBidFile stop at once, so later steps and the final zip
        /// copies do not run.
        /// </summary>
        public abstract bool Execute();
        /// <summary>
        /// Every override in these files returns its class name without the trailing "Atom", which
        /// is also the XML tag that selects it.
        /// </summary>
        public abstract string Type();

        /// <summary>
        /// The node this step was built from; IsEnabled and several subclasses read further
        /// settings from it through DataModel.
        /// </summary>
        public XmlNode Config
        {
            get;
            set;
        }

        /// <summary>
        /// The same model instance is handed to every step by the generator, so values one step
        /// writes, as ComputerInfoAtom does, are visible to later steps.
        /// </summary>
        public BaseDataModel Model
        {
            get;
            set;
        }

        /// <summary>
        /// 显性传入的文件路径，

        /// </summary>
        public string WorkDir
        {
            get;
            set;
        }

        /// <summary>
        /// 在园哦项目配置文件中提取的文件路径
        /// </summary>
        public string Source
        {
            get;
            set;
        }


        /// <summary>
        /// 在园哦项目配置文件中提取的文件路径
        /// </summary>
        public string Dest
        {
            get;
            set;
        }

        /// <summary>
        /// conf must be an XmlElement: for any other node the `as` cast yields null and
        /// GetAttribute throws. Missing Source or Dest attributes become empty strings, not null.
        /// </summary>
        public Atom(XmlNode conf, BaseDataModel model, string dir)
        {
            Config = conf;
            Model = model;
            WorkDir = dir;
            Source = (conf as XmlElement).GetAttribute("Source");
            Dest = (conf as XmlElement).GetAttribute("Dest");
        }

        /// <summary>
        /// 获取上传接口是否启用节点
        /// </summary>
        /// <returns>节点值</returns>
        public virtual bool IsEnabled()
        {
            // CreateBidFile calls this before Execute, and a false result skips the step without
            // failing the run; the value comes from the "Enabled" entry of Config, with true
            // passed to ToSafeBoolean.
            return new DataModel(Config).GetValue("Enabled").ToSafeBoolean(true);
        }

        private enum LogType
        {
            TRACE = 0,
            WARNING = 1,
            ERROR = 2,
        }

        public static List<Tuple<string, string>> Logs = new List<Tuple<string, string>>();

        public void Trace(string log)
        {
        }

        public void Warning(string log)
        {
        }

        public void Error(string log)
        {
        }
    }




    /// <summary>
    /// 文件复制
    /// </summary>
    public class FileCopyAtom : Atom
    {
        public FileCopyAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        /// <summary>
        /// Only the source existence is checked up front; the destination name is read again from
        /// the "Dest" entry through DataModel rather than from the Dest property, and an existing
        /// target is overwritten.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                if (!System.IO.File.Exists(System.IO.Path.Combine(WorkDir, Source)))
                {
                    MessageInfo.ShowFailInfo("FileCopy Error: 复制文件失败！失败文件：" + Source + " 文件不存在！");
                    return false;
                }

                DataModel model = new DataModel(Config);
                FileHelper.Copy(System.IO.Path.Combine(WorkDir, Source), System.IO.Path.Combine(WorkDir, model.GetValueAsString("Dest")), true);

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
            return "FileCopy";
        }
    }

    /// <summary>
    /// 一次文件夹复制
    /// </summary>
    public class DirFilesCopyAtom : Atom
    {
        public DirFilesCopyAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }
        /// <summary>
        /// Copies every file under WorkDir/Source matching the "SourceFile" search pattern,
        /// recursing into subfolders, and rebuilds the same relative folder layout under
        /// WorkDir/Dest.
        /// </summary>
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
                var files = Directory.GetFiles(System.IO.Path.Combine(WorkDir, Source), model.GetValueAsString("SourceFile"), SearchOption.AllDirectories);

                foreach (var file in files)
                {
                    var filePath = System.IO.Path.GetDirectoryName(file).Trim('\\');
                    // Strips the source root from the file's folder to get its relative part, then
                    // re-roots it. Example: WorkDir C:\w, Source src, Dest out, file
                    // C:\w\src\a\b.txt gives folder C:\w\src\a, relative part "a", target folder
                    // C:\w\out\a.
                    filePath = System.IO.Path.Combine(WorkDir, model.GetValueAsString("Dest").Trim('\\'), filePath.Replace(System.IO.Path.Combine(WorkDir, Source).Trim('\\'), "").Trim('\\'));
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // When "DestFile" is set, every match is renamed to that one name; with
                    // overwrite on, if several matches share a folder the last one copied remains.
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


    public class WriteXmlAtom : Atom
    {
        public WriteXmlAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            try
            {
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
            return "WriteXml";
        }
    }
    /// <summary>
    /// 文件删除
    /// </summary>
    public class FileDeleteAtom : Atom
    {
        public FileDeleteAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            try
            {
                // File.Delete does not throw when the file is already absent, so a missing target
                // still counts as success.
                System.IO.File.Delete(System.IO.Path.Combine(WorkDir, Dest));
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
            return "FileDelete";
        }
    }
    /// <summary>
    /// 文件夹删除
    /// </summary>
    public class FolderDeleteAtom : Atom
    {
        public FolderDeleteAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            // Returns the helper's result directly; there is no try/catch here.
            return FileHelper.DelFolder(System.IO.Path.Combine(WorkDir, Dest));
        }

        public override string Type()
        {
            return "FolderDelete";
        }
    }

    /// <summary>
    /// 使用XSD校验XML文件
    /// </summary>
    public class XsdValidateAtom : Atom
    {
        public XsdValidateAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            var message = string.Empty;
            // The Dest path is passed first and the Source path second; on failure the helper's
            // message goes to Error and a dialog names the Dest file.
            var result = XmlHelper.CheckXmlValidate(System.IO.Path.Combine(WorkDir, Dest), System.IO.Path.Combine(WorkDir, Source),out message);
            if (!result)
            {
                Error(message);
                MessageInfo.ShowFailInfo("CheckXmlValidate Error: 校验XSD文件失败！失败文件：" + Dest);

                //校验失败仅生成一个TEST.xml供技术人员查看
                if (File.Exists(System.IO.Path.Combine(WorkDir, "TEST.xml")))
                {
                    File.Delete(System.IO.Path.Combine(WorkDir, "TEST.xml"));
                }
                File.Copy(System.IO.Path.Combine(WorkDir, Dest), System.IO.Path.Combine(WorkDir, "TEST.xml"));
            }
            return result;
        }

        public override string Type()
        {
            return "XsdValidate";
        }
    }

    /// <summary>
    /// 将文件打包成ZIP压缩包格式
    /// </summary>
    public class ZipAtom : Atom
    {
        public ZipAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            // Packs WorkDir/Source into WorkDir/Dest with an empty string as the third argument,
            // and returns the helper's result.
            return ZipHelper.ZipFileFolderToPath(System.IO.Path.Combine(WorkDir, Source), System.IO.Path.Combine(WorkDir, Dest), "");
        }

        public override string Type()
        {
            return "Zip";
        }
    }

    /// <summary>
    /// 针对工程信息添加操作系统信息
    /// </summary>
    public class ComputerInfoAtom : Atom
    {
        public ComputerInfoAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        /// <summary>
        /// Writes eight machine values into the shared Model under fixed keys, replacing whatever
        /// those keys held, and always reports success.
        /// </summary>
        public override bool Execute()
        {
            ComputerInfo info = new ComputerInfo();

            Model.SetValue("CPU", info.CPUInfo);
            Model.SetValue("主板", info.BaseBoardInfo);
            Model.SetValue("BIOS", info.BIOSInfo);
            Model.SetValue("硬盘", info.DiskIDInfo);
            Model.SetValue("网卡", info.MacAddressInfo);
            Model.SetValue("操作系统", info.SystemInfo);
            Model.SetValue("IP地址", info.IpAddressInfo);
            Model.SetValue("内存序列号", info.MemorySerialNumber);

            return true;
        }

        public override string Type()
        {
            return "ComputerInfo";
        }
    }

}
