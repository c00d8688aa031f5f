/*
 * Accepts tender and clarification files for one bid type, unpacks them into the project work
 * folder, and fills the shared DataModel<Model>.Current with project, section and evaluation
 * settings read from PBZB.xml. A file is accepted only if its header version is at least 3 and the
 * marker read from it equals Region.专业标识. InitWorkBench checks that the project and program
 * versions are compatible, then builds the editing, signing and issuing flow pads and the tool
 * buttons. Their enabled and visible rules read error counts and model flags such as 是否已转换, 是否已生成
 * and 有无清单. FileDetail is both the row type and the index comparer for the tender-document
 * listings.
 */
namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Xml;
    using DALMELIO.Framework;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Diagnostics;
    using DALMELIO.PrivoNia.Common;
    using System.Security.Cryptography;
    using System.Security.AccessControl;
    using System.Runtime.InteropServices;
    using DALMELIO.Datas;
    using System.Reflection.Emit;

    public class Module : GTBSolutionBase
    {
        /// <summary>
        /// Holds the one tender-document viewer window; it is closed before a new one opens and
        /// before a clarification import, so at most one copy shows at a time.
        /// </summary>
        private Viewer frmZB;
        private static string TempUnZipPath = "";

        #region 解析投标专业版招标文件
        /// <summary>
        /// The four-part version string of the assembly this module is compiled into.
        /// </summary>
        public override string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// 打开项目文件后匹配招标文件GUID
        /// </summary>
        public override bool AcceptAndVerifyZBFile(string zbfile)
        {
            try
            {
                // Files whose header version converts to a decimal below 3 are rejected before the
                // extension is even looked at.
                string version = PrivoNiaCommon.GetZBVersion(zbfile);
                if (version.ToSafeDecimal() < 3) return false;

                string fliterName = string.Empty;
                // The extension is lower-cased, so ".QGCNZF" and ".qgcnzf" both take the tender
                // branch.
                string ext = Path.GetExtension(zbfile).ToLower();
                string zbsExt = ".qgcnzf";//专业版
                string dysExt = ".qgcncf";//答疑文件
                // Clarification files count only when Region.允许答疑建投标 allows building a bid from
                // them; for any other extension fliterName keeps its initial value.
                if (ext == zbsExt) fliterName = PrivoNiaCommon.GetZBFile(zbfile);
                else if (ext == dysExt && Region.允许答疑建投标) fliterName = PrivoNiaCommon.GetDYFile(zbfile);

                // The file is accepted only when the marker read from it matches this module's own
                // marker.
                if (fliterName == Region.专业标识) return true;
                else return false;
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable file or an unparsable version, is logged and
                // reported as "not accepted" instead of propagating.
                ServiceManager.LogError("匹配招标文件", ex);
                return false;
            }
        }

        /// <summary>
        /// 可通过专业或版本匹配文件（暂不实现）
        /// </summary>
        public override void MatchForZBVers(string zbfile)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }
        #endregion

        #region 数据模型相关

        /// <summary>
        /// 创建数据模型,用于编写者为本专业指定自己的数据模型
        /// </summary>
        public override void CreateModel()
        {
            GCache.Init<Model>();
        }
        /// <summary>
        /// Compares two files by the MD5 hash of their contents; if either file is missing the
        /// result is false, even when both are missing.
        /// </summary>
        private bool SameFile(string file1, string file2)
        {
            bool same = false;
            if (File.Exists(file1) && File.Exists(file2)) same = SecurityHelper.MD5FileHash(file1) == SecurityHelper.MD5FileHash(file2);
            return same;
        }
        #endregion

        #region 工作区视图
        /// <summary>
        /// 初始化工作区视图
        /// </summary>
        public override void InitWorkBench()
        {
            // The notice about where licence, qualification and credit data now come from is shown
            // while the flag is set, and the flag is cleared right after, so the notice does not
            // repeat.
            if(DataModel<Model>.Current.第一次运行存档)
            {
                GMessageHelper.ShowWarningInfo("本项目企业营业执照、资质证书、南京市建筑业企业信用管理档案挑选数据来源为国家及各类政务信息系统的营业执照、资质证书、南京市建筑业企业信用管理档案信息，不再挑选原有数据，具体要求请查看招标文件投标人须知正文3.5。");
                DataModel<Model>.Current.第一次运行存档 = false;
            }    

            string CreateVers = ServiceManager.SlnService.CurrentSln.Project.CreateVers;
            string CurVers = ServiceManager.RModule.Version;

            // Both checks throw before any pad is added, so the workbench stays empty. The first
            // rejects projects created by a newer program; the second applies PrivoNiaCommon's
            // rule for older projects.
            if (!PrivoNiaCommon.ProjectCanOpen(CreateVers, CurVers))
            {
                throw new Exception("当前工程的版本：" + CreateVers + "\r\n当前程序的版本：" + CurVers + "\r\n程序不能打开更高版本的工程文件，请使用和工程版本相对应或者更高版本的程序打开此工程文件！");
            }

            if (!PrivoNiaCommon.CanOpenLowVersionProject(CreateVers, CurVers))
            {
                throw new Exception("当前工程的版本：" + CreateVers + "\r\n 当前程序的版本：" + CurVers + "\r\n 程序不能打开 低版本的存档文件，请用 " + CreateVers + " 版本的程序打开此工程文件！");
            }

            // Slash-separated titles place each page under the entry with the same leading name
            // that was added with a null page model.
            var navs = new ObservableCollection<NavMenu>();
            navs.Add(new NavMenu("基本信息", null));
            navs.Add(new NavMenu("基本信息/基本信息", new BaseInfoPageModel()));
            navs.Add(new NavMenu("基本信息/开标一览表信息", new BidOpeningPageModel()));

            navs.Add(new NavMenu("编制投标文件", null));
            navs.Add(new NavMenu("编制投标文件/商务文件", new TemplatePageModel(DataModel<Model>.Current.商务文件, 1)));
            navs.Add(new NavMenu("编制投标文件/技术文件", new TemplatePageModel(DataModel<Model>.Current.技术文件, 2)));

            // The editing flow is registered first, and the first visible flow pad is opened as
            // the start page.
            var editTab = new NavFlow("编制投标文件", new NavTreeMainPageModel(navs));
            ServiceManager.WorkBenchService.FlowPads.Add(editTab);
            ServiceManager.WorkBenchService.OpenPage(ServiceManager.WorkBenchService.FlowPads.FirstOrDefault(p => p.Visible()));

            // The signing pad starts with an empty tree. Clicking it runs
            // ConvertFilesHelper.RunConvert inside a progress task, clears WorkPad, swaps in the
            // returned tree, and reopens the pad so the new tree shows.
            var convertFileTab = new NavFlow("签章", new NavTreeMainPageModel(new ObservableCollection<NavMenu>()))
            {
                Command = sender =>
                {
                    new ProgressBarTasker("转换文件", 20).StartAsync(() =>
                    {
                        var pad = sender;
                        ((NavTreeMainPageModel)pad.PageModel).WorkPad = null;
                        ((NavTreeMainPageModel)pad.PageModel).NavTree = ConvertFilesHelper.RunConvert();
                        ServiceManager.WorkBenchService.OpenPage(pad);
                    }, true);
                },
                Enabled = () => editTab.SumErrorCount() == 0 || ServiceManager.IsDebug
            };
            ServiceManager.WorkBenchService.FlowPads.Add(convertFileTab);

            ServiceManager.WorkBenchService.FlowPads.Add(new NavFlow("生成投标文件", new IssuancePageModel(
                new IssuanceCommand(IssuanceHelper.IssuanceBidFile), "生成投标文件"))
            {
                // Debug mode only bypasses the error count; the conversion flag must be set in
                // every case, so bid files cannot be generated before the signing step has run.
                Enabled = () => (ServiceManager.IsDebug || ServiceManager.ErrorCount <= 0) && DataModel<Model>.Current.是否已转换
            });
            #region 操作

            //获取官方信息
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("获取官方数据")
            {
                IcoImage = "导入.png",
                Command = sender =>
                {
                    // Stops at once if the user declines; no model field has been touched yet.
                    if (!GMessageHelper.Question("您确认要获取全国公共资源交易平台信息？" + "\r\n" + "如您认为从国家及各类政务信息系统获取企业营业执照、资质证书、信用管理档案信息有误的，请在“资格审查其他扫描件”处上传相应证照原件扫描件。")) return;
                    // In debug mode the bidder identity is replaced with sample names and codes
                    // before the lookup. The consortium branch writes entries 0 and 1, so the
                    // consortium list needs at least two members there.
                    if (ServiceManager.IsDebug)
                    {
                        if (DataModel<Model>.Current.投标信息.是否联合体投标 == "是")
                        {
                            DataModel<Model>.Current.投标信息.联合体列表[0].单位名称 = "示例单位甲";
                            DataModel<Model>.Current.投标信息.联合体列表[0].社会统一信用代码 = "000000000000000001";
                            DataModel<Model>.Current.投标信息.联合体列表[1].单位名称 = "示例单位乙";
                            DataModel<Model>.Current.投标信息.联合体列表[1].社会统一信用代码 = "000000000000000002";
                        }
                        else
                        {
                            //为了测试改的
                            DataModel<Model>.Current.投标信息.投标单位名称 = "示例单位乙";
                            DataModel<Model>.Current.投标信息.社会统一信用代码 = "000000000000000002";
                        }
                    }

                    //从全国公共资源交易平台获取信息
                    GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new CreditInfoPageModel()));

                    // CheckCredit fills info through the ref parameter; that text is shown to the
                    // user when the check fails, and the rest of the fetch is skipped.
                    string info = "";
                    if(!CompanyInfoHelper.CheckCredit(ref info))
                    {
                        GMessageHelper.ShowWarningInfo(info);
                        return;
                    }

                    // The update flag is set before the defaults are applied and before the
                    // company data is fetched, so it stays set even if GetCompanyInfos returns
                    // false.
                    DataModel<Model>.Current.是否更新了企业库 = true;
                    //设置企业库默认值
                    CompanyInfoHelper.SetDefaultQYKValue();

                    //从全国公共资源交易平台获取企业库信息
                    if (!CompanyInfoHelper.GetCompanyInfos()) return;

                    //弹出窗口选择企业库信息
                    GMessageHelper.ShowDialogWithBg(ServiceManager.CreateWindow(new SelectQYKPageModel()));

                },
                Enabled = () =>
                {
                    return true;
                }
            });

            //浏览招标文件
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("浏览招标文件")
            {
                IcoImage = "查看标书.png",
                Command = sender =>
                {
                    var items = new ObservableCollection<NavMenu>();

                    FileGet FileGet = new FileGet();
                    var fileList = FileGet.getFile(ServiceManager.SlnService.CurrentSln.WorkDir + @"\招标书\GEFile", ".pdf", true);
                    // Tender and clarification PDFs are numbered first. Bill-of-quantities entries
                    // then continue from that count, so they sort after them in the viewer.
                    var fileDetails = InitZBAndDYFileDetails(ServiceManager.SlnService.CurrentSln.WorkDir + @"\招标书\GEFile");
                    var fileDetails2 = InitBQFileDetails(ServiceManager.SlnService.CurrentSln.WorkDir + @"\招标书\GEFile", DataModel<Model>.Current.标段信息列表, fileDetails.Count);
                    fileDetails.AddRange(fileDetails2);


                    foreach (var item in fileDetails)
                    {
                        items.Add(new NavMenu(item.Title, new LookDocumentPageModel(item.FullPath), ""));
                    }

                    // Closes any earlier viewer so that only the freshly built list is on screen.
                    if (frmZB != null)
                    {
                        frmZB.Close();
                    }
                    frmZB = new Viewer() { DataContext = new ViewerPageModel(items, "浏览招标文件") };
                    frmZB.Show();
                }
            });

            //导出招标文件-清单
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导出招标清单")
            {
                IcoImage = "导出.png",
                Visible = () => DataModel<Model>.Current.项目信息.有无清单.Equals("有"),
                Command = sender =>
                {
                    try
                    {
                        // The export target is <chosen folder>\<solution name>, for example D:\Out
                        // plus 项目A gives D:\Out\项目A. An existing folder of that name is deleted as
                        // a whole once the user confirms.
                        var folderDlg = new FolderBrowserDialog();
                        if (folderDlg.ShowDialog() == DialogResult.OK)
                        {
                            string destDir = Path.Combine(folderDlg.SelectedPath, ServiceManager.SlnService.CurrentSln.SlnName);
                            if (Directory.Exists(destDir))
                            {
                                if (System.Windows.Forms.MessageBox.Show("该路径有相同名称文件夹,确定覆盖吗？", "提示", MessageBoxButtons.OKCancel) != DialogResult.OK) return;
                                Directory.Delete(destDir, true);
                            }

                            if (!Directory.Exists(destDir))
                            {
                                Directory.CreateDirectory(destDir);
                            }

                            string subPath = string.Empty;
                            // Each section's files are read from GEFile\<section GUID>. They are
                            // written into a subfolder named after the section number, with
                            // characters not allowed in paths replaced.
                            foreach (BidInfo bidInfo in DataModel<Model>.Current.标段信息列表)
                            {
                                subPath = bidInfo.GUID;
                                //导出招标清单
                                string src1 = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书/GEFile" + "/" + subPath + "/招标清单.pdf");
                                string src2 = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书/GEFile" + "/" + subPath + "/招标清单.xlsx");
                                if (File.Exists(src1)) GFileHelper.FileCopy(src1, Path.Combine(destDir, ReplaceSpecialSpecial(bidInfo.标段编号), "招标清单.pdf"));
                                // The spreadsheet copy passes both .xlsx and .xls as candidate
                                // extensions to the helper.
                                GFileHelper.FileCopyWithOneExistExt(src2, Path.Combine(destDir, ReplaceSpecialSpecial(bidInfo.标段编号), "招标清单.xlsx"), new string[] { ".xlsx", ".xls" });
                            }

                            GMessageHelper.Success("导出清单成功！");

                            //打开目录
                            System.Diagnostics.Process.Start(destDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged here; the user sees no message.
                        ServiceManager.LoggerFacade.Error("导出招标文件:" + ex.Message + "     " + ex.InnerException, null);
                    }
                }
            });

            //导出招标文件
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导出招标文件")
            {
                IcoImage = "导出.png",
                Command = sender =>
                {
                    try
                    {
                        var folderDlg = new FolderBrowserDialog();
                        if (folderDlg.ShowDialog() == DialogResult.OK)
                        {
                            string destDir = Path.Combine(folderDlg.SelectedPath, ServiceManager.SlnService.CurrentSln.SlnName);
                            if (Directory.Exists(destDir))
                            {
                                if (System.Windows.Forms.MessageBox.Show("该路径有相同名称文件夹,确定覆盖吗？", "提示", MessageBoxButtons.OKCancel) != DialogResult.OK) return;
                                Directory.Delete(destDir, true);
                            }

                            // Only the top-level PDFs in GEFile are exported, flattened into the
                            // target folder under their own file names; section lists are not
                            // included.
                            var fileList = InitZBAndDYFileDetails(ServiceManager.SlnService.CurrentSln.WorkDir + @"\招标书\GEFile");
                            //导出招标文件
                            foreach (var file in fileList)
                            {
                                GFileHelper.FileCopy(file.FullPath, Path.Combine(destDir, Path.GetFileName(file.FullPath)));
                            }
                            GMessageHelper.Success("导出招标文件成功！");

                            //打开目录
                            System.Diagnostics.Process.Start(destDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LoggerFacade.Error("导出招标文件:" + ex.Message + "     " + ex.InnerException, null);
                    }
                }
            });

            //导入答疑文件
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导入答疑文件")
            {
                IcoImage = "更新答疑文件.png",
                Command = sender =>
                {
                    try
                    {
                        // The viewer is closed before the import so it does not keep showing the
                        // documents from before the update.
                        if (frmZB != null)
                        {
                            frmZB.Close();
                        }

                        // The solution is saved only when UpdateDY returns true; exceptions are
                        // logged and shown to the user.
                        var vm = new UpdateDYPageModel();
                        //打开查看窗体
                        if (vm.UpdateDY(editTab)) ServiceManager.SlnService.SaveSln();


                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogAndShow(ex);
                    }

                }
            });

            //查看投标文件
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("查看投标文件")
            {
                IcoImage = "查看标书.png",
                Command = sender =>
                {
                    // Opens the last generated bid file in a separate viewer process. The path is
                    // wrapped in quotes so a path with spaces arrives as one argument.
                    var p = new Process();

                    p.StartInfo.FileName = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Viewer.exe");
                    p.StartInfo.Arguments = string.Format(@"""{0}""", DataModel<Model>.Current.最后一次标书位置);
                    p.Start();
                },
                Enabled = () =>
                {
                    // Enabled only when there are no errors, a bid file has been generated, and
                    // its location is recorded.
                    return ServiceManager.ErrorCount <= 0 && DataModel<Model>.Current.是否已生成 && !string.IsNullOrEmpty(DataModel<Model>.Current.最后一次标书位置);
                }
            });
            #endregion

        }

        /// <summary>
        /// Zip招标文件为ConvertZBFile/zb.zip
        /// </summary>
        public override void SyncZBData(string zbfile)
        {
            // The zip path is built by plain string concatenation, so it becomes
            // WorkDir\招标书\GEFile招标文件.zip, a sibling of the GEFile folder, while the contents are
            // extracted into GEFile itself.
            var zipFile = ServiceManager.SlnService.CurrentSln.WorkDir + @"\招标书\GEFile";
            var actZipFile = zipFile + "招标文件.zip";
            // SyncEnvelopeToData must have written the zip before it is extracted; a false result
            // is turned into a FileNotFoundException.
            if (!SyncEnvelopeToData(zbfile, actZipFile))
            {          
                throw new FileNotFoundException("同步信封数据失败！");
            }
            ZipHelper.UnZipFile(actZipFile, zipFile);

            string filename = Path.Combine(zipFile, "PBZB.xml");
            if (!File.Exists(filename))
            {                         
                throw new FileNotFoundException("招标文件缺失！");
            }

            XmlDocument m_xmlDoc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched.
            m_xmlDoc.XmlResolver = null;
            m_xmlDoc.Load(filename);
            // If this node is missing, nothing has been written to the model yet. The later
            // failure returns happen after some fields are already set, and they also skip the
            // save at the end.
            XmlNode xiangMuInfoNode = m_xmlDoc.SelectSingleNode("//XiangMuInfo");
            if (xiangMuInfoNode == null)
            {
                GMessageHelper.ShowFailInfo("招标文件损坏,无法解析！");
                return;
            }
            // The list flag is reset to "无", and nothing in this method sets it to "有". The list
            // export button and the list entries in the viewer therefore stay hidden unless the
            // flag is changed elsewhere.
            DataModel<Model>.Current.项目信息.有无清单 = "无";
            ///设置统一值
            DataModel<Model>.Current.项目信息.创建工程时间 = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            DataModel<Model>.Current.项目信息.创建工程GUID = Guid.NewGuid().ToString();

            //项目用户与招标单位
            if (xiangMuInfoNode.Attributes["ZhaoBiaoDL"] != null)
            {
                DataModel<Model>.Current.项目信息.招标代理 = xiangMuInfoNode.Attributes["ZhaoBiaoDL"].Value;
            }
            if (xiangMuInfoNode.Attributes["JianSheDW"] != null)
            {
                DataModel<Model>.Current.项目信息.招标单位 = xiangMuInfoNode.Attributes["JianSheDW"].Value;
            }

            //项目名称
            if (xiangMuInfoNode.Attributes["XiangMuMC"] != null)
            {
                DataModel<Model>.Current.项目信息.项目名称 = xiangMuInfoNode.Attributes["XiangMuMC"].Value;
            }
            //标段编号 和 标段名称
            if (xiangMuInfoNode.Attributes["BiaoDuanBM"] != null)
            {
                DataModel<Model>.Current.投标信息.标段编号 = xiangMuInfoNode.Attributes["BiaoDuanBM"].Value;
            }
            if (xiangMuInfoNode.Attributes["BiaoDuanMC"] != null)
            {
                DataModel<Model>.Current.投标信息.标段名称 = xiangMuInfoNode.Attributes["BiaoDuanMC"].Value;
            }
            //招标人名称
            if (xiangMuInfoNode.Attributes["JianSheDW"] != null)
            {
                DataModel<Model>.Current.项目信息.招标人名称 = xiangMuInfoNode.Attributes["JianSheDW"].Value;
            }

            // A path starting with "//" searches the whole document, not just the part under
            // XiangMuInfo.
            XmlNodeList zbInfoNodes = xiangMuInfoNode.SelectNodes("//BiaoShu//ZBInfo//ZBInfoMx");
            if (zbInfoNodes == null)
            {
                GMessageHelper.ShowFailInfo("招标文件损坏,无法解析！");
                return;
            }

            #region A1项目信息（从书签中获取）
            // Each ZBInfoMx element carries a bookmark name and its MarkValue; only the names
            // listed below are acted on, and the rest are ignored.
            foreach (System.Xml.XmlElement zbInfoItem in zbInfoNodes)
            {
                var strBookMarkName = zbInfoItem.GetAttribute("BookMarkName");
                if (strBookMarkName == "是否接受联合体投标")
                {
                    // Only the exact value "否" maps to "不接受"; any other value, including an empty
                    // one, means "接受".
                    DataModel<Model>.Current.项目信息.是否接受联合体投标 = zbInfoItem.GetAttribute("MarkValue") == "否" ? "不接受" : "接受";
                }
                else if (strBookMarkName == "招标方式")
                {
                    // Only "G" maps to open tendering; every other value is treated as invitation
                    // tendering.
                    DataModel<Model>.Current.项目信息.招标方式 = zbInfoItem.GetAttribute("MarkValue") == "G" ? "公开招标" : "邀请招标";
                }
                else if (strBookMarkName == "服务期")
                {
                    // Seeing the service-period bookmark also marks the bid information as newly
                    // created.
                    DataModel<Model>.Current.投标信息.是否新建=true;
                    DataModel<Model>.Current.项目信息.全过程工程咨询服务期 = zbInfoItem.GetAttribute("MarkValue");
                }
                else if (strBookMarkName == "需要缴纳的保证金")
                {
                    DataModel<Model>.Current.项目信息.投标保证金 = zbInfoItem.GetAttribute("MarkValue");
                }
                else if (strBookMarkName == "质量要求")
                {

                }
                else if (strBookMarkName == "最高投标限价")
                {

                }
                else if (strBookMarkName == "投标文件组成")
                {
                    // MarkValue is a comma-separated list of part numbers. For example "1,2,7,9"
                    // shows the performance table (7) and the subcontract plan (9), and hides the
                    // honours table (8). Entries are matched exactly, so " 7" with a leading space
                    // does not count.
                    string[] strBookMarkValues = zbInfoItem.GetAttribute("MarkValue").Split(',');
                    TemplateNode 业绩资料表Node = DataModel<Model>.Current.商务文件.FirstOrDefault(p => p.BookMark == "九、业绩资料表");
                    业绩资料表Node.IsVisible = strBookMarkValues.Contains("7");
                    TemplateNode 荣誉信用等级Node = DataModel<Model>.Current.商务文件.FirstOrDefault(p => p.BookMark == "十、荣誉、信用等级资料表");
                    荣誉信用等级Node.IsVisible = strBookMarkValues.Contains("8");
                    TemplateNode 拟分包计划表Node = DataModel<Model>.Current.商务文件.FirstOrDefault(p => p.BookMark == "十一、拟分包计划表");
                    拟分包计划表Node.IsVisible = strBookMarkValues.Contains("9");

                }

            }
            // The evaluation settings node is also found by a whole-document search.
            XmlNode ZBSetNode = xiangMuInfoNode.SelectSingleNode("//BiaoShu//PFMethod//PBBFSet");
            if (ZBSetNode == null)
            {
                GMessageHelper.ShowFailInfo("招标文件损坏,无法解析！");
                return;
            }
            if (ZBSetNode.Attributes["TechAB"] != null)
            {
                // Only "1" marks the technical bid as anonymous; any other value sets it to false.
                DataModel<Model>.Current.项目信息.技术标是否暗标 = ZBSetNode.Attributes["TechAB"].Value == "1";
            }
            if (ZBSetNode.Attributes["IsAllowZGYS"] != null)
            {
                // The value "1" means post-qualification; any other value means pre-qualification.
                DataModel<Model>.Current.项目信息.资格审查方式 = ZBSetNode.Attributes["IsAllowZGYS"].Value == "1" ? "资格后审" : "资格预审";
            }
            #endregion

            // Saving is handed to GTasker, so the method can return before the save completes.
            GTasker.Run(() => ServiceManager.SlnService.SaveSln(),true);
        }
        /// <summary>
        /// 同步信封招标Data
        /// </summary>
        /// <param name="zbfile">招标/答疑文件</param>
        /// <param name="saveZipFilePath">保存Zip文件路径</param>
        /// <returns>true,false</returns>
        private bool SyncEnvelopeToData(string zbfile, string saveZipFilePath)
        {
            XmlDocument m_xmlDoc = new XmlDocument();
            m_xmlDoc.XmlResolver = null;
            // Reads the envelope XML, records the file GUID and the tenderer's encryption public
            // key in the model, and writes the embedded Base64 zip to saveZipFilePath.
            try
            {
                m_xmlDoc.Load(zbfile);
                XmlNode xmlNode;
                //暂且认为是招标文件，保存文件良心，招标文件：.qgcnzf答疑文件：.qgcncf
                if (Path.GetExtension(zbfile).ToLower() == ServiceManager.Region.扩展名.答疑文件)
                {
                    xmlNode = m_xmlDoc.SelectSingleNode("//DYFile");
                    // As in the other XPath queries here, "//" searches the whole document, so the
                    // GUID and content nodes need not sit under the DYFile or ZBFile element.
                    if (xmlNode.SelectSingleNode("//DYGuid") != null)
                    {
                        DataModel<Model>.Current.项目信息.招标文件GUID = xmlNode.SelectSingleNode("//DYGuid").InnerText;
                    }
                    if (xmlNode.SelectSingleNode("//DYFileContent") != null)
                    {
                        string fileContent = xmlNode.SelectSingleNode("//DYFileContent").InnerText;//招标文件的二进制
                        BinaryToFile(saveZipFilePath, fileContent);
                    }
                }
                else
                {
                    xmlNode = m_xmlDoc.SelectSingleNode("//ZBFile");
                    if (xmlNode.SelectSingleNode("//ZBGuid") != null)
                    {
                        DataModel<Model>.Current.项目信息.招标文件GUID = xmlNode.SelectSingleNode("//ZBGuid").InnerText;
                    }
                    if (xmlNode.SelectSingleNode("//ZBFileContent") != null)
                    {
                        string fileContent = xmlNode.SelectSingleNode("//ZBFileContent").InnerText;//招标文件的二进制
                        BinaryToFile(saveZipFilePath, fileContent);
                    }
                }

                // The public key is read the same way for both file kinds.
                if(xmlNode.SelectSingleNode("//ZBREncryptPublicKey") != null)
                {
                    DataModel<Model>.Current.项目信息.招标人加密公钥 = xmlNode.SelectSingleNode("//ZBREncryptPublicKey").InnerText;
                }

                // If no content node was found, success depends on whether a zip from an earlier
                // sync is still on disk, because this check only tests that the file exists.
                if (!File.Exists(saveZipFilePath))
                {
                    throw new Exception("解析信封招标/答疑文件内容失败");
                }
                return true;
            }
            catch (Exception)
            {
                // Every failure, including the one thrown just above and Base64 errors, is
                // replaced by this single message, and the original exception is not attached.
                throw new Exception("解析招标/答疑文件失败！");
            }
            finally
            {
                m_xmlDoc.Clone();
            }
        }
        /// <summary>
        /// Replaces each character that is not allowed in Windows file names with "_" and trims the
        /// ends; for example " A/1:B " becomes "A_1_B".
        /// </summary>
        private string ReplaceSpecialSpecial(string sourceString)
        {
            return sourceString.Replace("?", "_").Replace("\"", "_").Replace("/", "_").Replace(@"\", "_").Replace("<", "_").Replace(">", "_").Replace("*", "_").Replace("|", "_").Replace(":", "_").Trim();
        }

        /// <summary>
        /// Lists only the direct PDFs of the folder. A name such as "答疑文件2" gets index 3 and the
        /// title "第2次答疑文件"; every other PDF gets index 1, so tender files come before
        /// clarifications.
        /// </summary>
        protected List<FileDetail> InitZBAndDYFileDetails(string path)
        {
            List<FileDetail> fileDetails = new List<FileDetail>();
            System.IO.DirectoryInfo dir = new DirectoryInfo(path);
            var list = dir.GetFiles();
            int index = 0;
            string fileName = string.Empty;
            foreach (var item in list)
            {
                if (Path.GetExtension(item.FullName).ToLower().Equals(".pdf"))
                {
                    //判断是否为答疑文件
                    fileName = Path.GetFileNameWithoutExtension(item.FullName);
                    if (fileName.Contains("答疑文件"))
                    {
                        // The text left after removing "答疑文件" must be a whole number, otherwise
                        // int.Parse throws and the listing fails.
                        index = int.Parse(fileName.Replace("答疑文件", "")) + 1;
                        fileName = "第" + fileName.Replace("答疑文件", "") + "次答疑文件";
                    }
                    else index = 1;

                    fileDetails.Add(new FileDetail() { Index = index, Title = fileName, FullPath = item.FullName });
                }
            }
            // List.Sort is not stable, so entries with the same index (for example several index-1
            // PDFs) may come out in any order relative to each other.
            fileDetails.Sort(new FileDetail());
            return fileDetails;
        }
        /// <summary>
        /// Builds one entry per section that has its own folder under path, but only when the
        /// project is flagged as having a bill of quantities; otherwise it returns an empty list.
        /// </summary>
        protected List<FileDetail> InitBQFileDetails(string path, ObservableCollection<BidInfo> 标段信息列表, int beginIndex)
        {
            List<FileDetail> fileDetails = new List<FileDetail>();
            int index = beginIndex;
            string fileName = string.Empty;
            if (DataModel<Model>.Current.项目信息.有无清单.Equals("有"))
            {
                foreach (BidInfo bidInfo in 标段信息列表)
                {
                    string fpath = Path.Combine(path, bidInfo.GUID);
                    if (Directory.Exists(fpath))
                    {
                        fileName = bidInfo.标段名称+"_招标清单";
                        // The index is pre-incremented, so with beginIndex 3 the first entry gets
                        // 4. The entry is added whenever the folder exists, even if 招标清单.pdf is
                        // missing.
                        fileDetails.Add(new FileDetail() { Index = ++index, Title = fileName, FullPath = fpath+ "\\招标清单.pdf" });
                    }

                }
            }

            return fileDetails;
        }


        /// <summary>
        /// 二进制流转文件
        /// </summary>
        public void BinaryToFile(string path, string binary)
        {
            // FileMode.Create replaces any existing file at path, so a repeated sync overwrites
            // the previous zip.
            using (FileStream ms = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // A string that is not valid Base64 throws a FormatException before anything
                    // is written.
                    writer.Write(System.Convert.FromBase64String(binary));
                    writer.Close();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 导出招标文件排序
    /// </summary>
    public class FileDetail : IComparer<FileDetail>
    {
        /// <summary>
        /// The sort key used by Compare; smaller values are listed first.
        /// </summary>
        public int Index { get; set; }
        public string Title { get; set; }
        public string FullPath { get; set; }

       
        /// <summary>
        /// 排序方法
        /// </summary>
        public int Compare(FileDetail x, FileDetail y)
        {
            // Sorts in ascending order of Index alone; Title and FullPath play no part in the
            // ordering.
            return x.Index.CompareTo(y.Index);
        }
    }

}
