using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.ViewModels;
using Ionic.Zip;

namespace DALMELIO
{
    /// <summary>
    /// Runs a launch task (新建招标, 新建投标, 打开, 双击打开) in the tool version it needs: here when the
    /// version is this workbench's, else in the installed sibling version folder (..\&lt;version&gt;\DALMELIO.exe)
    /// started with "-app", which then ends this process as its starter.
    /// </summary>
    public static class LaunchHelper
    {
        public static void ExecuteByVers(ArgsTask t)
        {
            if (t == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(t.AppVers) && t.AppVers != GEB7ServiceManager.WorkBenchService.Version)
            {
                var exe = GetAppPath(t.AppVers);
                if (File.Exists(exe))
                {
                    var args = new CArgs { act = t, starter = new Starter { ProcessId = Process.GetCurrentProcess().Id } };
                    var options = GEB7ServiceManager.OptionsService.options;
                    var cmd = string.Empty;
                    if (!string.IsNullOrEmpty(options.SlnType))
                    {
                        cmd += "-t " + options.SlnType + " ";
                    }
                    if (!string.IsNullOrEmpty(options.IsGovernmentProcurement))
                    {
                        cmd += "-G " + options.IsGovernmentProcurement + " ";
                    }
                    Process.Start(exe, "-app " + args.ToArg() + " " + cmd.TrimEnd());
                    return;
                }
            }
            switch (t.Task)
            {
                case "新建招标":
                    SolutionModel.CreateZB(t.SlnPath, t.Template, t.AppVers);
                    break;
                case "新建投标":
                    // The tender file chosen in another version is taken into this version's new-bid page.
                    var page = GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad as Solution.NewBidSolution;
                    if (page != null && !string.IsNullOrEmpty(t.SlnPath))
                    {
                        SolutionModel.PreCreateTB(page, t.Template, t.SlnPath);
                    }
                    break;
                case "打开":
                case "双击打开":
                    if (!string.IsNullOrEmpty(t.SlnPath))
                    {
                        SolutionModel.Open(t.SlnPath, t.AppVers);
                    }
                    break;
            }
        }

        /// <summary>
        /// The tool version a project was made with (设置/创建版本, else 设置/版本); empty when the file is missing.
        /// </summary>
        public static string AppVers(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return string.Empty;
            }
            var doc = UnZipDataXml(file);
            var vers = Setting(doc, "创建版本");
            if (string.IsNullOrEmpty(vers))
            {
                vers = Setting(doc, "版本");
            }
            return vers;
        }

        /// <summary>
        /// The tool version of the template chosen in the model (设置/工具版本 of its Data.xml).
        /// </summary>
        public static string AppVers(SolutionModel model)
        {
            var data = Path.Combine(model.TemplatePath, "Data.xml");
            if (!File.Exists(data))
            {
                data = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetSlnTemplatePath(), "Data.xml");
            }
            if (!File.Exists(data))
            {
                throw new Exception(string.Format("模板[{0}]缺失文件，请尝试重新安装。", model.Template.TemplateName));
            }
            var doc = new XmlDocument();
            doc.Load(data);
            return Setting(doc, "工具版本");
        }

        /// <summary>
        /// Reads Data.xml from a project package without unpacking the rest.
        /// </summary>
        public static XmlDocument UnZipDataXml(string file)
        {
            using (var zip = ZipFile.Read(file, new ReadOptions { Encoding = Encoding.Default }))
            {
                foreach (var entry in zip)
                {
                    if (string.Equals(entry.FileName, "Data.xml", StringComparison.OrdinalIgnoreCase))
                    {
                        using (var ms = new MemoryStream())
                        {
                            entry.Extract(ms);
                            ms.Position = 0;
                            var doc = new XmlDocument();
                            doc.Load(ms);
                            return doc;
                        }
                    }
                }
            }
            throw new Exception(string.Format("工程文件[{0}]缺少Data.xml", file));
        }

        private static string Setting(XmlDocument doc, string name)
        {
            var setting = doc.DocumentElement?.SelectSingleNode("设置") as XmlElement;
            if (setting == null)
            {
                return string.Empty;
            }
            if (setting.HasAttribute(name))
            {
                return setting.GetAttribute(name);
            }
            return SolutionModel.Value(setting.SelectSingleNode(name)) ?? string.Empty;
        }

        private static string GetAppPath(string vers)
        {
            var appDir = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/')).FullName;
            return Path.Combine(appDir, vers, "DALMELIO.exe");
        }
    }
}
