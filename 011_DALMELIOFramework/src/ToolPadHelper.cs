/*
 * Performs tool-platform file tasks driven by the XML manifest "文件组成结构.xml" inside a solution
 * folder. ExportAllFile asks the user for a folder and copies the manifest entries whose 操作类型
 * includes 导出招标文件 into a subfolder named after the current solution, then opens that subfolder.
 * InitNavs reads the same manifest and builds navigation menu entries that open the documents
 * marked 浏览标书.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 工具平台用到的工具类
    /// </summary>
    public static class ToolPadHelper
    {
        public static void ExportAllFile(string source)
        {
            // Uses a fixed success message and otherwise behaves like the two-argument overload.
            ExportAllFile(source, "导出招标文件成功！");
        }

        /// <summary>
        /// 导出文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="msg"></param>
        public static void ExportAllFile(string source, string msg)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The export goes into a subfolder of the chosen folder, named after
                // ServiceManager.SlnService.CurrentSln.SlnName.
                var targetPath = Path.Combine(dlg.SelectedPath, ServiceManager.SlnService.CurrentSln.SlnName);
                if (Directory.Exists(targetPath))
                {
                    // If the subfolder already exists, choosing Cancel returns with nothing
                    // changed. Choosing OK deletes the subfolder and all its contents before
                    // copying.
                    if (MessageBox.Show("该路径有相同名称文件夹,确定覆盖吗？", "提示", MessageBoxButtons.OKCancel) == DialogResult.Cancel) return;
                    Directory.Delete(targetPath, true);
                }
                // The manifest is checked only after the possible delete above, so a missing file
                // throws after an existing target subfolder has already been removed.
                var configfile = source + "\\文件组成结构.xml";
                if (!File.Exists(configfile)) throw new Exception("文件损坏");
                var basePath = Path.Combine(source, "GEFile");
                XmlDocument doc = new XmlDocument();
                doc.Load(configfile);
                // The manifest's top-level 文件列表 element holds 文件信息 children, and each child's
                // attributes describe one file.
                foreach (XmlNode node in doc.SelectSingleNode("文件列表").SelectNodes("文件信息"))
                {
                    XmlElement ele = (XmlElement)node;
                    // Contains is used because 操作类型 can list several operations, and any entry
                    // that mentions 导出招标文件 is exported.
                    if (ele.GetAttribute("操作类型").Contains("导出招标文件"))
                    {
                        var file = Path.Combine(basePath, ele.GetAttribute("文件目录"), ele.GetAttribute("文件名称"));
                        // The source is GEFile/文件目录/文件名称 under source. The destination is the
                        // target subfolder, then 保存目录 after FromatFilePath, then the same file
                        // name.
                        GFileHelper.FileCopy(file, Path.Combine(targetPath, ele.GetAttribute("保存目录").FromatFilePath(), Path.GetFileName(file)), 5);
                    }
                }
                GMessageHelper.Success(msg);
                // Process.Start on a directory path opens it in the shell's file browser.
                Process.Start(targetPath);
            }
        }

        /// <summary>
        /// 初始化导航栏
        /// </summary>
        /// <param name="basePath"></param>
        /// <returns></returns>
        public static ObservableCollection<NavMenu> InitNavs(string basePath)
        {
            var configfile = basePath + "\\文件组成结构.xml";
            if (!File.Exists(configfile)) throw new Exception("文件损坏");
            ObservableCollection<NavMenu> navs = new ObservableCollection<NavMenu>();
            var file_near_path = Path.Combine(basePath, "GEFile");
            XmlDocument doc = new XmlDocument();
            doc.Load(configfile);
            // Reads three passes in a fixed order, 招标文件 then 答疑文件 then 清单文件, so the menu is
            // grouped by 文件类型 and keeps manifest order within each group.
            foreach (XmlNode node in doc.SelectSingleNode("文件列表").SelectNodes("文件信息[@文件类型='招标文件']"))
            {
                XmlElement ele1 = (XmlElement)node;
                // Only entries whose 操作类型 mentions 浏览标书 get a menu item. The item's title comes
                // from 导航标题, and its page model gets the full path under GEFile.
                if (ele1.GetAttribute("操作类型").Contains("浏览标书"))
                    navs.Add(new NavMenu(ele1.GetAttribute("导航标题"), new LookDocumentPageModel(Path.Combine(file_near_path, ele1.GetAttribute("文件目录"), ele1.GetAttribute("文件名称")), true), ""));
            }
            foreach (XmlNode node in doc.SelectSingleNode("文件列表").SelectNodes("文件信息[@文件类型='答疑文件']"))
            {
                XmlElement ele2 = (XmlElement)node;
                if (ele2.GetAttribute("操作类型").Contains("浏览标书"))
                    navs.Add(new NavMenu(ele2.GetAttribute("导航标题"), new LookDocumentPageModel(Path.Combine(file_near_path, ele2.GetAttribute("文件目录"), ele2.GetAttribute("文件名称")), true), ""));
            }
            foreach (XmlNode node in doc.SelectSingleNode("文件列表").SelectNodes("文件信息[@文件类型='清单文件']"))
            {
                XmlElement ele3 = (XmlElement)node;
                if (ele3.GetAttribute("操作类型").Contains("浏览标书"))
                    navs.Add(new NavMenu(ele3.GetAttribute("导航标题"), new LookDocumentPageModel(Path.Combine(file_near_path, ele3.GetAttribute("文件目录"), ele3.GetAttribute("文件名称")), true), ""));
            }
            return navs;
        }
    }
}
