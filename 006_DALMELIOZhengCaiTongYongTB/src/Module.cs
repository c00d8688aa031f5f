/*
 * Plugs a procurement-bid workflow into the framework's solution base. It checks whether an
 * incoming zip is a procurement file it accepts and builds the workbench: an editing flow, a
 * signing flow that converts files, a generating flow, and tools to browse, export and view files
 * and to import Q&A files. Loading a procurement file unpacks it, reads Data.xml and merges it
 * into DataModel<Model>.Current in two SyncData passes, first project-level data and then the
 * package the user picks. The shared state is that current model and the single viewer window kept
 * in frmZB.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DALMELIO.Framework;
using System.Windows.Forms;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class Module : DALMELIO.Framework.GTBSolutionBase
    {
        public override string Version
        {
            get
            {
                // Reports the version of the executing assembly.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Holds the one open procurement-file viewer; it is closed before a new viewer opens and
        /// before a Q&amp;A import.
        /// </summary>
        public DALMELIO.Framework.Viewer frmZB;
        /// <summary>
        /// 校验采购文件
        /// </summary>
        public override bool AcceptAndVerifyZBFile(string zbfile)
        {
            try
            {
                // The decision is read from the zip comment, and the specialty must match the
                // region. Since && binds tighter than ||, a plain 政采文件 is always accepted, while
                // the 电子标 variant needs Region.允许答疑建投标. An unreadable file is logged and rejected.
                ZipComment cp = GIssuance.Zip.ReadComment(zbfile);
                if (cp.专业标识 != Region.专业标识) return false;
                return cp.文件标识 == BidSort.政采文件.Name()
                    || cp.文件标识 == BidSort.政采文件_电子标.Name() && Region.允许答疑建投标;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError("匹配采购文件", ex);
                return false;
            }
        }

        public override void CreateModel()
        {
            GCache.Init<Model>();
        }

        public override void InitWorkBench()
        {
            //生成PageModel
            ObservableCollection<NavMenu> bilder = new ObservableCollection<NavMenu>();
            // A null page model marks a plain entry. The next entry's name starts with this title
            // followed by a slash.
            bilder.Add(new NavMenu("基本信息", new BaseInfoPageModel()));
            bilder.Add(new NavMenu("编制投标文件", null));
            // Reads DataModel<Model>.Current here, so the current model must already exist when
            // the workbench is built.
            bilder.Add(new NavMenu("编制投标文件/响应文件", new TemplatePageModel(DataModel<Model>.Current.响应文件)));

            NavFlow tb = new NavFlow("编制投标文件", new NavTreeMainPageModel(bilder));
            //生成签名PageModel
            NavFlow p2 = new NavFlow("签章", new NavTreeMainPageModel(new ObservableCollection<NavMenu>()))
            {
                // Runs on a progress task: it clears the work pad, replaces the navigation tree
                // with the result of the conversion, and then opens the signing page.
                Command = (sender) =>
                {
                    ProgressBarTasker t = new ProgressBarTasker("转换文件", 20);
                    t.StartAsync(
                        () =>
                        {
                            (sender.PageModel as NavTreeMainPageModel).WorkPad = null;
                            (sender.PageModel as NavTreeMainPageModel).NavTree = ConvertFilesHelper.RunConvert();
                            ServiceManager.WorkBenchService.OpenPage(sender);
                        }, true);
                },
                Enabled = () =>
                {
                    // Signing is enabled only when the editing flow tb reports zero errors.
                    return tb.SumErrorCount() == 0;// 没有错误，文件转换菜单栏可用
                }
            };

            ServiceManager.WorkBenchService.FlowPads.Add(tb);
            ServiceManager.WorkBenchService.FlowPads.Add(p2);
            ServiceManager.WorkBenchService.FlowPads.Add(new NavFlow("生成响应文件", new IssuancePageModel(IssuanceHelper.IssuanceBidFile, "生成响应文件"))
            {
                Enabled = () =>
                {
                    // Generating needs a global error count of zero or less and the model flag
                    // showing that conversion has run.
                    return ServiceManager.ErrorCount <= 0 && DataModel<Model>.Current.是否已转换;
                }
            });
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("浏览采购文件")
            {
                IcoImage = "查看标书.png",
                Command = (sender) =>
                {
                    ObservableCollection<NavMenu> bilder1 = new ObservableCollection<NavMenu>();
                    // Lists the PDFs in the unpacked GEFile folder, ordered by InitFileDetails'
                    // index, each opened as a read-only document page.
                    foreach (FileDetail f in InitFileDetails(ServiceManager.SlnService.CurrentSln.WorkDir + "\\招标书\\GEFile"))

                    {
                        bilder1.Add(new NavMenu(f.Title, new LookDocumentPageModel(f.FullPath, true)));
                    }
                    // Closes any previous viewer so that frmZB refers to the only open one.
                    if (frmZB != null)
                    {
                        frmZB.Close();
                    }

                    frmZB = new Viewer { DataContext = new ViewerPageModel(bilder1, "浏览招标文件") };
                    frmZB.Title = "浏览采购文件";
                    frmZB.Show();
                }
            });
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导出采购文件")
            {
                IcoImage = "导出.png",
                Command = (sender) =>
                {
                    try
                    {
                        FolderBrowserDialog TFolderBrowserDialog = new FolderBrowserDialog();
                        if (TFolderBrowserDialog.ShowDialog() == DialogResult.OK)
                        {
                            // Exports into a folder named after the solution, inside the folder
                            // the user chose.
                            string umSavePath = Path.Combine(TFolderBrowserDialog.SelectedPath, ServiceManager.SlnService.CurrentSln.SlnName);;
                            if (Directory.Exists(umSavePath))
                            {
                                // Declining keeps the existing folder and aborts. Accepting
                                // deletes it recursively before it is recreated.
                                if (!GMessageHelper.Question("该路径有相同名称文件夹，确定覆盖吗？"))
                                    return;
                                else
                                {
                                    Directory.Delete(umSavePath, true);
                                }
                            }
                            if (!Directory.Exists(umSavePath))
                            {
                                Directory.CreateDirectory(umSavePath);
                            }
                            string fp=string.Empty;
                            foreach (FileDetail f in InitFileDetails(ServiceManager.SlnService.CurrentSln.WorkDir + "\\招标书\\GEFile"))
                            {
                                fp = f.FullPath;
                                // Copies only the PDFs that InitFileDetails found, overwriting any
                                // file of the same name.
                                if (File.Exists(fp))
                                    File.Copy(fp,Path.Combine(umSavePath,Path.GetFileName(fp)),true );
                            }

                            GMessageHelper.Success("导出采购文件成功！");
                            // Opens the export folder in the shell once the copy is done.
                            Process.Start(umSavePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged, with the message and the inner exception.
                        ServiceManager.LoggerFacade.Error("导出采购文件:" + ex.Message + "     " + ex.InnerException);
                    }
                }
            });
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("查看响应文件")
            {
                IcoImage = "查看标书.png",
                Command = (sender) =>
                {
                    // The last generated bid path is passed quoted, so paths containing spaces
                    // stay one argument to the viewer executable.
                    var fn = DataModel<Model>.Current.最后一次标书位置;
                    var viewerProcess = new Process();
                    viewerProcess.StartInfo.FileName = Path.Combine(ServiceManager.ExesRoot, "DALMELIO.Viewer.exe");
                    viewerProcess.StartInfo.Arguments = string.Format("\"{0}\"", fn);
                    viewerProcess.Start();
                },
                Enabled = () =>
                {
                    // Viewing needs no errors, the generated flag, and a non-empty stored path.
                    return ServiceManager.ErrorCount <= 0 && DataModel<Model>.Current.是否已生成 && !string.IsNullOrEmpty(DataModel<Model>.Current.最后一次标书位置);
                }
            });
            ServiceManager.WorkBenchService.ToolPads.Add(new NavTool("导入答疑文件")
            {
                IcoImage = "更新答疑文件.png",
                Command = (sender) =>
                {
                    if (frmZB != null)
                    {
                        frmZB.Close();
                    }
                    // Imported Q&A data goes through this module's SyncData merge. The solution is
                    // saved only when UpdateDY returns true.
                    UpdateDYPageModel ud = new UpdateDYPageModel();
                    ud.SyncData += SyncData;
                    if (ud.UpdateDY(tb)) ServiceManager.SlnService.SaveSln();
                },
                Visible = () =>
                {
                    return true;
                }
            });

            // The editing flow is the page shown first.
            ServiceManager.WorkBenchService.OpenPage(tb);
        }

        /// <summary>
        /// 加载采购文件
        /// </summary>
        public override void SyncZBData(string zbfile)
        {
            // The outer zip is unpacked into 招标书, and an inner GEFile.zip, if present, into
            // 招标书\GEFile. Data.xml must exist afterwards or loading fails.
            string wkType = ServiceManager.SlnService.CurrentSln.WorkDir + "\\招标书\\";
            string zbFile = wkType + "GEFile.zip";

            ZipHelper.UnZipFile(zbfile, wkType);

            if (File.Exists(zbFile))
            {
                ZipHelper.UnZipFile(zbFile, wkType + "GEFile\\");
            }
            string datafile = Path.Combine(wkType, "GEFile", "Data.xml");
            if (!File.Exists(datafile))
            {
                throw new FileNotFoundException("采购文件缺失！");
            }
            Model zbmodel = XmlSchemaHelper.DESerializer<Model>(File.ReadAllText(datafile));
            // First pass copies only the project-level fields and the package list.
            SyncData(zbmodel, null);

            // The user picks a package in the start-up dialog. A false result aborts loading with
            // an exception.
            bool ret = GMessageHelper.ShowDialogWithBg(new StartUp { DataContext = new StartUpPageModel() });
            if (!ret)
            {
                throw new Exception("没有选择标包！");
            }

            //读取标包
            SyncData(null, DataModel<Model>.Current.标包信息列表.First(p => p.选择状态));
            // Saving runs in the background, so this method returns before the save finishes.
            GTasker.Run(() => ServiceManager.SlnService.SaveSln());
        }

        /// <summary>
        /// The two arguments are handled independently, and either may be null to skip its part.
        /// SyncZBData calls it twice, once with each.
        /// </summary>
        public void SyncData(Model zbProjectModel, BidInfo zbBidInfo)
        {
            if (zbProjectModel != null)
            {
                DataModel<Model>.Current.项目信息.项目名称 = zbProjectModel.项目信息.项目名称;
                DataModel<Model>.Current.项目信息.项目编号 = zbProjectModel.项目信息.项目编号;
                // The package list is replaced by the incoming list, not merged.
                DataModel<Model>.Current.标包信息列表 = zbProjectModel.标包信息列表;
            }
            if (zbBidInfo != null)
            {
                //读取招标时写的标包基本信息
                DataModel<Model>.Current.项目信息.标包名称 = zbBidInfo.标包名称;
                DataModel<Model>.Current.项目信息.标包编码 = zbBidInfo.标包编码;
                DataModel<Model>.Current.项目信息.是否接受联合体 = zbBidInfo.参数设置信息.是否接受联合体;
                DataModel<Model>.Current.项目信息.报价评审 = zbBidInfo.参数设置信息.报价评审;
                DataModel<Model>.Current.项目信息.报价方式 = zbBidInfo.参数设置信息.报价方式;
                DataModel<Model>.Current.项目信息.是否专门面向中小企业= zbBidInfo.参数设置信息.是否专门面向中小企业;

                #region 开标一览表
                //一览表内容不清空
                foreach (BidOpening bidopen in DataModel<Model>.Current.开标一览表)
                {
                    foreach (BidOpening bidvalue in zbBidInfo.开标一览表)
                    {
                        if (bidvalue.列名称 == bidopen.列名称 && bidvalue.类型 == bidopen.类型)
                        {
                            if (!String.IsNullOrEmpty(bidopen.内容))
                            {
                                bidvalue.内容 = bidopen.内容;
                            }
                        }
                    }
                }

                DataModel<Model>.Current.开标一览表 = zbBidInfo.开标一览表;
                #endregion
            }

        }

        /// <summary>
        /// 得到答疑文件列表
        /// </summary>
        protected List<FileDetail> InitFileDetails(string path)
        {
            // Only .pdf files count, with the extension matched case-insensitively. For a name
            // like 答疑文件2, the index is 2+1=3 and the title is 第2次答疑文件. Other PDFs get index 1. If
            // the text after removing 答疑文件 is not an integer, Int32.Parse throws a
            // FormatException.
            List<FileDetail> li = new List<FileDetail>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            int i = 0;
            string fn = string.Empty;

            foreach (FileInfo item in files)
            {
                if (Path.GetExtension(item.FullName).ToLower().Equals(".pdf"))
                {
                    fn = Path.GetFileNameWithoutExtension(item.FullName);


                    if (fn.Contains("答疑文件"))
                    {
                        i = Int32.Parse(fn.Replace("答疑文件", "")) + 1;
                        fn = "第" + fn.Replace("答疑文件", "") + "次答疑文件";
                    }
                    else
                        i = 1;
                    li.Add(new FileDetail { Index = i, Title = fn, FullPath = item.FullName });

                }

            }
            // A fresh FileDetail serves as the comparer. List.Sort is not stable, so files with
            // equal indexes have no fixed order.
            li.Sort(new FileDetail());
            return li;
        }
    }

    /// <summary>
    /// Serves both as a file entry and as the comparer that orders entries by Index, ascending.
    /// </summary>
    public class FileDetail : IComparer<FileDetail>
    {
        public int Index { get; set; }
        public string Title { get; set; }
        public string FullPath { get; set; }
        public int Compare(FileDetail x, FileDetail y)
        {
            return x.Index.CompareTo(y.Index);
        }
    }

}
