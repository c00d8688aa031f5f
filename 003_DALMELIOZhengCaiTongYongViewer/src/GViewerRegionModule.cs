/*
 * Opens packaged procurement documents for viewing. AcceptFile reads the archive comment to decide
 * whether this module handles a file. AcceptAndOpen calls OpenFile, which unpacks the archive into
 * a fresh temporary folder and builds a one-entry navigation menu pointing at the extracted PDF.
 * It then registers tool pads whose commands read PageModel and TempFolder only when clicked, so
 * they act on the most recently opened file.
 */
using System;
using System.Collections.ObjectModel;
using DALMELIO.Framework;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Controls;
using System.Windows;

namespace DALMELIO.ZhengCai.TongYong.Viewer
{
    public class GViewerRegionModule : GEBViewerBase
    {
        /// <summary>
        /// Set by AcceptAndOpen; the export command and its Enabled check read it at click time
        /// rather than capturing the page.
        /// </summary>
        NavTreeMainPageModel PageModel { get; set; }

        /// <summary>
        /// Assigned by OpenFile on each open and opened in Explorer by the debug-only tool.
        /// </summary>
        string TempFolder { get; set; }

        public override string Version => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Returns true only when the comment's 专业标识 equals Region's and its 文件标识 is one of the
        /// listed kinds; an unreadable comment or any other exception is logged and yields false.
        /// </summary>
        public override bool AcceptFile(string file)
        {
            try
            {
                var model = GIssuance.Zip.ReadComment(file);
                if (model.专业标识 != Region.专业标识)
                    return false;
                //文件判断
                return model.文件标识 == BidSort.采购文件.Name() || model.文件标识 == BidSort.响应文件.Name() || model.文件标识 == BidSort.答疑.Name() || model.文件标识 == BidSort.谈判文件.Name() || model.文件标识 == BidSort.磋商文件.Name() || model.文件标识 == BidSort.询价文件.Name() || model.文件标识 == BidSort.比价文件.Name() || model.文件标识 == BidSort.响应.Name();
            }
            catch (Exception e)
            {
                ServiceManager.LogError("匹配文件", e);
                return false;
            }
        }

        public override void CreateModel()
        {

        }

        public override void InitWorkBench()
        {

        }
        NavTreeMainPageModel pageMode { get; set; }

        public override WpfPageModel AcceptAndOpen(string filepath)
        {
            //OpenFile
            PageModel = new NavTreeMainPageModel(OpenFile(filepath));

            // The export tool copies the already-extracted PDF of the selected menu to a
            // user-chosen path; it is enabled only while a menu is selected.
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导出")
            {
                IcoImage = "导出.png",
                Command = new ToolCommand(sender =>
                {
                    if (PageModel != null && PageModel.SelectMenu != null)
                    {
                        // Builds the suggested name from the opened file's name and the menu
                        // header, e.g. "a.zip" with header "采购文件" gives "a_采购文件".
                        var title = $"{Path.GetFileNameWithoutExtension(filepath)}_{PageModel.SelectMenu.Header}";
                        var fileName = (PageModel.SelectMenu.PageModel as LookDocumentPageModel).File;
                        var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = "pdf|*.pdf";
                        saveFileDialog.FileName = title ;
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            GFileHelper.FileCopy(fileName, saveFileDialog.FileName, 5);
                            GMessageHelper.ShowSuccessInfo("导出成功！");
                        }
                    }
                }),
                Enabled = () => PageModel != null && PageModel.SelectMenu != null
            });
            // The temp-folder shortcut is added only in debug runs.
            if (ServiceManager.IsDebug)
            {
                ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("临时目录") { Command = new ToolCommand(sender => { System.Diagnostics.Process.Start(TempFolder); }) });
            }
            return PageModel;
        }

        public ObservableCollection<NavMenu> OpenFile(string path)
        {
            try
            {
                var menu = new ObservableCollection<NavMenu>();
                // Tick-based subfolders give each open its own extraction directory, so reopening
                // does not overwrite earlier files.
                TempFolder = Path.Combine(Path.GetTempPath(), "DALMELIO", DateTime.Now.Ticks.ToString());
                var exportFolder = Path.Combine(TempFolder, "GEFile");
                // The comment is read before the integrity check, so an archive whose comment
                // cannot be read fails here first.
                var item = GIssuance.Zip.ReadComment(path);
                if (!ZipHelper.CheckZip(path)) throw new Exception("文件损坏，未能打开");
                ZipHelper.UnZipFile(path, TempFolder);
                // CAInfo.xml must exist for every kind, though only the encrypted response branch
                // reads it.
                if (!File.Exists(Path.Combine(TempFolder, "CAInfo.xml"))) throw new Exception("文件损坏");
                XmlDocument xmlDoc1 = new XmlDocument();
                xmlDoc1.Load(Path.Combine(TempFolder, "CAInfo.xml"));

                // The archive comment's 文件标识 selects the branch. Each branch unpacks the inner
                // GEFile.zip into the GEFile subfolder and points the menu at a PDF named after
                // the kind.
                if (item.文件标识 == BidSort.采购文件.Name())
                {
                    if (!ZipHelper.CheckZip(Path.Combine(TempFolder, "GEFile.zip"))) throw new Exception("文件损坏，未能解包");
                    ZipHelper.UnZipFile(Path.Combine(TempFolder, "GEFile.zip"), exportFolder);
                    menu.Add(new NavMenu("采购文件"
                        , new LookDocumentPageModel(Path.Combine(exportFolder, "采购文件.pdf"), true), ""));
                }
                else if (item.文件标识 == BidSort.答疑.Name())
                {
                    if (!ZipHelper.CheckZip(Path.Combine(TempFolder, "GEFile.zip"))) throw new Exception("文件损坏，未能解包");
                    ZipHelper.UnZipFile(Path.Combine(TempFolder, "GEFile.zip"), exportFolder);
                    menu.Add(new NavMenu("答疑文件"
                        , new LookDocumentPageModel(Path.Combine(exportFolder, "答疑文件.pdf"), true), ""));
                }
                else if (item.文件标识 == BidSort.响应文件.Name())
                {
                    //解密
                    var key = (xmlDoc1.SelectSingleNode("CA信息/文件数字信息") as XmlElement)?.GetAttribute("数字信封");
                    // A missing element or attribute leaves the key null or empty, so decryption
                    // is never attempted without a key.
                    if (string.IsNullOrEmpty(key)) throw new Exception("文件信息损坏");
                    // Decryption writes GEFile.zip next to GEFile.enc; the following steps check
                    // that output rather than a return value.
                    GIssuance.Security.Decrypt(Path.Combine(TempFolder, "GEFile.enc"), Path.Combine(TempFolder, "GEFile.zip"), key);
                    //解压
                    var data = Path.Combine(TempFolder, "GEFile.zip");
                    // The decrypted archive's absence is reported as a wrong CA lock.
                    if (string.IsNullOrEmpty(data) || !File.Exists(data))
                    {
                        throw new Exception("解密失败，请插入正确的CA锁！");
                    }
                    if (!ZipHelper.CheckZip(data)) throw new Exception("文件损坏，未能解包");
                    ZipHelper.UnZipFile(Path.Combine(TempFolder, "GEFile.zip"), exportFolder);
                    menu.Add(new NavMenu("响应文件"
                        , new LookDocumentPageModel(Path.Combine(exportFolder, "响应文件.pdf"), true), ""));
                }
                else if (item.文件标识 == BidSort.响应.Name())
                {
                    //解压
                    if (!ZipHelper.CheckZip(Path.Combine(TempFolder, "GEFile.zip"))) throw new Exception("文件损坏，未能解包");
                    ZipHelper.UnZipFile(Path.Combine(TempFolder, "GEFile.zip"), exportFolder);
                    menu.Add(new NavMenu("响应文件"
                        , new LookDocumentPageModel(Path.Combine(exportFolder, "响应文件.pdf"), true), ""));
                }
                else
                {
                    // Kinds outside the four handled branches stop the open here.
                    throw new Exception("未能解析文件类型");
                }
                return menu;
            }
            catch (AggregateException e)
            {
                string info = "";
                // Only AggregateException is caught; its inner messages are joined, e.g. "A,B",
                // then logged and rethrown as one Exception. Other exception types propagate
                // unchanged.
                foreach (Exception item in e.InnerExceptions)
                {
                    info += string.Format("{0},", item.Message);
                }
                info = info.Trim(',');
                ServiceManager.LoggerFacade.Error(info, null);
                throw new Exception(info);
            }
        }
    }
}
