/*
 * Drives a page that writes the current solution out as an output file. Construction picks the
 * file extension from ServiceManager.ESlnSort, fills in the name and folder from the open
 * solution, and builds two commands. SelectCommand lets the user choose another name and folder
 * through a save dialog. IssuanceCommand validates them, optionally checks the software version
 * against the project, asks before overwriting, and passes the full path to the caller-supplied
 * IssuanceCommand delegate, which does the writing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    public class IssuancePageModel : WorkBenchBaseModel
    {
        /// <summary>
        /// Writer supplied by the caller. It receives only the final path, which already carries
        /// the extension.
        /// </summary>
        private IssuanceCommand IssuanceWorkCommand;
        private string _FileName;
        private string _FilePath;
        private string _IssuanceText;
        private ICommand _SelectCommand;
        private ICommand _IssuanceCommand;

        /// <summary>
        /// The Required attributes carry messages for empty values, and the issuance handler also
        /// checks for empty values itself before writing.
        /// </summary>
        [Required(ErrorMsg = "文件名不能为空！")]
        public string FileName
        {
            get => _FileName;
            set
            {
                if (string.Equals(_FileName, value, StringComparison.Ordinal)) return;
                _FileName = value;
                RaisePropertyChanged();
            }
        }

        [Required(ErrorMsg = "保存位置不能为空，请选择！")]
        public string FilePath
        {
            get => _FilePath;
            set
            {
                if (string.Equals(_FilePath, value, StringComparison.Ordinal)) return;
                _FilePath = value;
                RaisePropertyChanged();
            }
        }

        public string IssuanceText
        {
            get => _IssuanceText;
            set
            {
                if (string.Equals(_IssuanceText, value, StringComparison.Ordinal)) return;
                _IssuanceText = value;
                RaisePropertyChanged();
            }
        }

        public ICommand SelectCommand
        {
            get => _SelectCommand;
            set
            {
                if (Equals(_SelectCommand, value)) return;
                _SelectCommand = value;
                RaisePropertyChanged();
            }
        }

        public ICommand IssuanceCommand
        {
            get => _IssuanceCommand;
            set
            {
                if (Equals(_IssuanceCommand, value)) return;
                _IssuanceCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// All three constructors funnel into CreateIssuancePageModel, with the default label and
        /// the version check switched on unless given.
        /// </summary>
        public IssuancePageModel(IssuanceCommand IssuanceWork)
        {
            this.CreateIssuancePageModel(IssuanceWork, "生成文件", true);
        }

        public IssuancePageModel(IssuanceCommand IssuanceWork, string workname = "生成文件")
        {
            this.CreateIssuancePageModel(IssuanceWork, workname, true);
        }

        public IssuancePageModel(IssuanceCommand IssuanceWork, string workname = "生成文件", bool isCheckVers = true)
        {
            this.CreateIssuancePageModel(IssuanceWork, workname, isCheckVers);
        }

        private void CreateIssuancePageModel(IssuanceCommand IssuanceWork, string workname = "生成文件", bool isCheckVers = true)
        {
            this.IssuanceWorkCommand = IssuanceWork;
            // ext is captured by both command lambdas below, so the extension chosen here stays
            // fixed for this instance even if the solution sort changes later.
            var ext = "";
            // Only the two recognised solution sorts can produce a file. For the second, the
            // solution's IsAnswer flag picks between two Region extensions. Any other sort throws,
            // so the page cannot be constructed.
            switch (ServiceManager.ESlnSort)
            {
                case "投标":
                    ext = ServiceManager.Region.扩展名.投标文件;
                    break;
                case "招标":
                    ext = ServiceManager.SlnService.CurrentSln.IsAnswer ? ServiceManager.Region.扩展名.答疑文件 : ServiceManager.Region.扩展名.招标文件;
                    break;
                default:
                    throw new Exception("不支持生成文件的工程类型");
            }
            this.FileName = Path.GetFileNameWithoutExtension(ServiceManager.SlnService.CurrentSln.FullName);

            // For an answering solution the default name gets the highest answer No appended
            // through the format string. For example, a solution file Proj.x with answers numbered
            // 1 to 3 gives Proj（第3次）.
            if (ServiceManager.SlnService.CurrentSln.IsAnswer)
            {
                var max = ServiceManager.SlnService.CurrentSln.Project.Answers.Max(p => p.No);

                this.FileName = string.Format("{0}（第{1}次）", Path.GetFileNameWithoutExtension(ServiceManager.SlnService.CurrentSln.FullName), max);
            }

            // The default folder is the one that holds the solution file.
            this.FilePath = Path.GetDirectoryName(ServiceManager.SlnService.CurrentSln.FullName);


            this.IssuanceText = workname;
            this.SelectCommand = new RelayCommand(new RelayCommand.Action((sender) =>
            {
                try
                {
                    // The dialog opens on the current folder with the current name plus ext. Only
                    // a confirmed choice (ShowDialog returning true) updates name and folder. The
                    // name is stored without its extension, so any extension the user types is
                    // dropped and ext is appended again at issuance.
                    var sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.InitialDirectory = this.FilePath;
                    sfd.Filter = string.Format("标书文件(*{0})|*{1}", ext, ext);
                    sfd.FileName = string.Format("{0}{1}", this.FileName, ext);
                    var rslt = sfd.ShowDialog();
                    if (rslt == true)
                    {
                        this.FileName = Path.GetFileNameWithoutExtension(sfd.FileName);
                        this.FilePath = Path.GetDirectoryName(sfd.FileName);
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }));
            this.IssuanceCommand = new RelayCommand(new RelayCommand.Action((sender) =>
            {
                try
                {
                    // These checks repeat the CanExecute condition below and cover callers that
                    // execute the command without consulting it.
                    if (string.IsNullOrEmpty(this.FileName))
                    {
                        throw new Exception("文件名不可为空！");
                    }
                    if (string.IsNullOrEmpty(this.FilePath))
                    {
                        throw new Exception("保存路径不可为空！");
                    }
                    // The version check throws G7Exception on a mismatch, which stops issuance
                    // before any path is built.
                    if (isCheckVers)
                    {
                        this.DoCheckDllMatchForSolutionVers();
                    }
                    // Example: FilePath D:\out, FileName Proj and ext .abc give D:\out\Proj.abc.
                    var path = Path.Combine(this.FilePath, string.Format("{0}{1}", this.FileName, ext));
                    if (File.Exists(path))
                    {
                        // Declining the overwrite prompt returns silently, with nothing written
                        // and no message shown.
                        if (!GMessageHelper.Question("该路径已存在同名文件,确定覆盖吗？"))
                            return;
                    }
                    this.IssuanceWorkCommand(path);
                }
                catch (G7Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
                catch (Exception ex)
                {
                    ServiceManager.LoggerFacade.Error(ex);
                    GMessageHelper.ShowWarningInfo("生成失败，原因：" + ex.Message);
                }
            }), delegate ()
            {
                return !string.IsNullOrEmpty(this.FileName) && !string.IsNullOrEmpty(this.FilePath);
            });
        }

        /// <summary>
        /// Skipped entirely in debug mode. Otherwise issuance is refused in two cases: the project
        /// is version-restricted and the current version is in the obsolete list for this region's
        /// 专业标识, or the current version differs from the project's CreateVers. Both refusals are
        /// G7Exception, so the caller shows them through LogAndShow.
        /// </summary>
        private void DoCheckDllMatchForSolutionVers()
        {
            if (ServiceManager.IsDebug) return;

            var sln = ServiceManager.SlnService.CurrentSln;
            var project = sln.Project;

            if (project.限定软件版本 && ServiceManager.ObsoleteVers.ContainsKey(ServiceManager.Region.专业标识) && ServiceManager.ObsoleteVers[ServiceManager.Region.专业标识].Contains(ServiceManager.RModule.Region.当前版本))
            {
                throw new G7Exception("检测到当前文件为已停用历史版本\n请使用最新版本软件，重新创建文件！");
            }

            if (ServiceManager.RModule.Region.当前版本 != project.CreateVers)
            {
                throw new G7Exception(string.Format("软件版本不符合当前文件要求\n请使用{0}版本或者重新创建文件！", project.CreateVers));
            }
        }

        /// <summary>
        /// This page has no expressions to refresh. Its error count is always zero, and ErrorCount
        /// is left untouched.
        /// </summary>
        public override void UpdateExpr()
        {

        }

        public override int SumErrorCount()
        {
            return 0;
        }
    }
}
