/*
 * Packs the Source folder under WorkDir into the archive at Dest. It passes along a JSON record
 * holding the tool version, a timestamp, the MD5 of each file and a combined check value.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// ZIP压缩原子类
    /// </summary>
    public class ZipAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public ZipAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {
        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var folder = new DirectoryInfo(Path.Combine(this.WorkDir, this.Source));
            // GetFiles lists only the folder's top level, so files in subfolders get no MD5 entry.
            var temps = folder.GetFiles();

            var finfo = new FileValidatedInfo {
                工具版本号 = GEB7ServiceManager.WorkBenchService.Version,
                文件生成时间 = DateTime.Now.ToLocalTime().ToString() , 
            };
            string tempmd5String = "";
            foreach (var item in temps)
            {
                var info = new FileMd5Info
                {
                    文件名 = item.Name,
                    文件MD5 = FileHelper.GetMD5HashFromFile(item.FullName)
                };
                finfo.文件验证信息.Add(info);
                // Each file adds '#', its name, its MD5 and '@'. The check value hashes that
                // string wrapped in '##' and '@@'. Example: files a.xml and b.xml give
                // "###a.xml<md5a>@#b.xml<md5b>@@@", and an empty folder hashes "##@@". The order
                // comes from GetFiles, so it affects the result.
                tempmd5String += string.Format("#{0}{1}@", info.文件名, info.文件MD5);
            }
            finfo.校验位 = MD5Helper.CreateMD5Hash("##" + tempmd5String + "@@");

            // JavaScriptSerializer writes the public properties and the public 文件验证信息 field, so
            // the per-file list appears in the JSON under that name.
            var jsonFileValidatedInfo = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(finfo);
            return Core.Util.ZipHelper.ZipFileFolderToPath(Path.Combine(this.WorkDir, this.Source), Path.Combine(this.WorkDir, this.Dest),jsonFileValidatedInfo);
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "Zip";
        }
        /// <summary>
        /// 文件校验信息
        /// </summary>
        public class FileValidatedInfo
        {
            public string 工具版本号 { get; set; }
            public string 文件生成时间 { get; set; }
            public string 校验位 { get; set; }

            public List<FileMd5Info> 文件验证信息 = new List<FileMd5Info>();
        }
        /// <summary>
        /// 文件MD5信息
        /// </summary>
        public class FileMd5Info
        {
            public string 文件名 { get; set; }
            public string 文件MD5 { get; set; }
        }
    }
}
