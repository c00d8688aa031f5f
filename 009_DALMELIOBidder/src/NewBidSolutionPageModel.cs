/*
 * Backs the form that creates a bid solution from a tender file. Picking a file builds the dialog
 * filter from every configured region's extensions, matches the file to a region kept in mRegion,
 * and fills ZBFile and a default ProjectName. Save asks for a .GTB7 target and refuses a path that
 * SearchOpenedProcess reports as open. It then shows a waiting page and creates and initialises
 * the solution, switching to the workbench on success or restoring the previous page on failure.
 * The close command goes back to the start page or quits, depending on OnlyNew.
 */
using DALMELIO.Framework;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.CodeDom.Compiler;

namespace DALMELIO.Bidder
{
    public class NewBidSolutionPageModel : NotifyModel
    {
        string zBFile;
        /// <summary>
        /// The setter also raises ZBFileWatermarkVisible, because that value is computed from
        /// ZBFile and has no setter of its own; assigning an equal string raises nothing.
        /// </summary>
        public string ZBFile
        {
            get
            {
                return zBFile;
            }
            set
            {
                if (string.Equals(zBFile, value))
                    return;

                zBFile = value;
                RaisePropertyChanged(nameof(ZBFileWatermarkVisible));
                RaisePropertyChanged(nameof(ZBFile));
            }
        }
        public Visibility ZBFileWatermarkVisible
        {
            get
            {
                // Null and empty both count as no file, so the hint shows only while nothing is
                // chosen.
                return string.IsNullOrEmpty(ZBFile) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        string projectName;
        public string ProjectName
        {
            get
            {
                return projectName;
            }
            set
            {
                if (string.Equals(projectName, value))
                    return;

                projectName = value;

                RaisePropertyChanged(nameof(ProjectName));
            }
        }
        RelayCommand saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return saveCommand;
            }
            set
            {
                if (Equals(saveCommand, value))
                    return;

                saveCommand = value;

                RaisePropertyChanged(nameof(SaveCommand));
            }
        }
        RelayCommand closeCommand;
        public RelayCommand CloseCommand
        {
            get
            {
                return closeCommand;
            }
            set
            {
                if (Equals(closeCommand, value))
                    return;

                closeCommand = value;

                RaisePropertyChanged(nameof(CloseCommand));
            }
        }
        RelayCommand selectZBFileCommand;
        public RelayCommand SelectZBFileCommand
        {
            get
            {
                return selectZBFileCommand;
            }
            set
            {
                if (Equals(selectZBFileCommand, value))
                    return;

                selectZBFileCommand = value;

                RaisePropertyChanged(nameof(SelectZBFileCommand));
            }
        }

        /// <summary>
        /// Region matched to the chosen tender file; it stays null until a selection matches, and
        /// is handed to CreateSln on save.
        /// </summary>
        GRegion mRegion = null;
        public NewBidSolutionPageModel(bool OnlyNew = false)
        {
            SaveCommand = new RelayCommand(SaveHandler);
            // With OnlyNew the close button quits the application instead of replacing the page
            // with StartUp.
            if (OnlyNew)
                CloseCommand = new RelayCommand(ExitHandler);
            else
                CloseCommand = new RelayCommand(CloseHandler);
            SelectZBFileCommand = new RelayCommand(SelectZBFileHandler);
            // Construction fails without regions, since the tender-file filter is built only from
            // DicRegions and would otherwise be empty.
            if (ServiceManager.DicRegions.Count <= 0)
            {
                throw new ApplicationException("地区模块配置缺失，请重新安装！");
            }

        }

        // 响应对象事件
        void SaveHandler(Object sender)
        {
            try
            {
                if (string.IsNullOrEmpty(ZBFile))
                    throw new ApplicationException("请先选择招标文件！");
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.ValidateNames = true;
                dlg.Filter = "GEB7工程|*.GTB7";
                // The project name becomes the dialog's default file name.
                dlg.FileName = ProjectName;
                if (dlg.ShowDialog() == true)
                {
                   
                    // A path reported as already open is rejected before any file is created.
                    if (ServiceManager.SearchOpenedProcess(dlg.FileName) != null)
                    {
                        GMessageHelper.ShowWarningInfo("工程已经打开，不能覆盖");
                        return;
                    }
                    // The current page is kept so the outer catch can put it back if creation
                    // fails.
                    var last = ServiceManager.MainWindowModel.MainPad;
                    ServiceManager.MainWindowModel.MainPad = new DALMELIO.Framework.InitWaitingPage();
                    GTasker.Run(() => {
                        try
                        {
                            var service = ServiceManager.SlnService;

                            // CreateSln runs first with the matched region, and InitSln then loads
                            // the tender file. Title and workbench change only after both succeed;
                            // a throw from CreateSln skips the inner catch and goes straight to
                            // the outer one.
                            service.CurrentSln.CreateSln(dlg.FileName, mRegion);
                            try
                            {
                                service.CurrentSln.InitSln(dlg.FileName, ZBFile);
                                ServiceManager.MainWindowModel.Title = string.Format("{0}      {1}", ServiceManager.Region.软件标题, dlg.FileName);
                                ServiceManager.MainWindowModel.MainPad = ServiceManager.WorkBenchService.Page;
                                ServiceManager.GuxLogFrameworkAction(FnSort.新建工程);
                            }
                            catch
                            {//导入失败情况下要把文件全部删除了
                                // After the new file is removed, the rethrow lets the outer catch
                                // restore the previous page and report the error.
                                DALMELIO.Framework.GFileHelper.FileDelete(dlg.FileName, 5);
                                throw;
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.MainWindowModel.MainPad = last;
                            ServiceManager.LogAndShow(ex);
                        }
                    }, true);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
        void CloseHandler(Object sender)
        {
            try
            {
                // Errors while building the start page are only logged.
                ServiceManager.MainWindowModel.MainPad = new StartUp();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
        void ExitHandler(Object sender)
        {
            try
            {
                // Used only when the form was opened with OnlyNew; errors are only logged.
                ServiceManager.QuitWithoutDelay();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
        void SelectZBFileHandler(Object sender)
        {
            try
            {
                // JoinExts appends each region's tender-file extensions to filter, plus its 答疑文件
                // extensions when 允许答疑建投标 is set; the joined list then serves as both the filter's
                // label and its pattern.
                string filter = "";
                foreach (var region in ServiceManager.DicRegions.Values)
                {
                    ServiceManager.JoinExts(ref filter, region.扩展名.招标文件);
                    if (region.允许答疑建投标)
                        ServiceManager.JoinExts(ref filter, region.扩展名.答疑文件);
                }
                var dia = new OpenFileDialog()
                {
                    Filter = string.Format("招标标书文件({0})|{1}", filter, filter)
                };
                if (dia.ShowDialog() == true)
                {
                    DALMELIO.Framework.GTasker.Run(() => {
                        // Both fields are cleared first, so a file with no matching region leaves
                        // the form empty instead of showing the previous choice.
                        ZBFile = "";
                        ProjectName = "";
                        var region = DALMELIO.Framework.GModulesManager.MatchRegion(dia.FileName);
                        if (region == null)
                        {
                            throw new Exception("当前版本不支持，无法导入！");
                        }
                        // mRegion is assigned before ZBFile, so Save sees the region of the file
                        // it was just given.
                        mRegion = region;
                        ZBFile = dia.FileName;
                        // The default project name is the file name without extension:
                        // C:\bids\ProjectA.zbx gives ProjectA.
                        ProjectName = Path.GetFileNameWithoutExtension(ZBFile);
                    }, true);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }
    }
}
