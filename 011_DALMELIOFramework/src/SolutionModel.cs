/*
 * Holds the state of one opened solution file: the Project read through ZipHelper, the paths of
 * its unpacked working copy, and the load flag that Save waits on. CreateSln copies a template
 * archive to a new file and writes fresh project metadata into it. InitSln reads that metadata,
 * picks a matching region, unpacks the archive into a new timestamped folder, and rebuilds the
 * module model and workbench on the UI thread. Each Answer is a copy of the current working folder
 * under WorkRoot; creating or deleting the newest one moves WorkDir and rebuilds the model. Save
 * zips all of WorkRoot back over the solution file through a temporary file, under a lock it
 * shares with SaveData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DALMELIO.Framework {
  /// <summary>
  /// SolutionModel封装了solution文件的文件结构
  /// solution --工程文件
  ///     |-- 第1个答疑文件夹 
  ///             ｜--第1个答疑.xml 文件(Data.xml文件对应的对象)
  ///             ｜--...(子文件夹)
  ///     |-- 第2个答疑文件夹 （以此类推）
  /// </summary>
  [Serializable]
  public class SolutionModel: DispatcherObject {
    /// <summary>
    /// 数据对象
    /// </summary>
    public Project Project { get; set; }

    /// <summary>
    /// 工程目录根目录
    /// </summary>
    public string WorkDir { get; set; } = string.Empty;

    /// <summary>
    /// 工程根目录
    /// </summary>
    public string WorkRoot { get; set; } = string.Empty;

    private string TempSwapDir = string.Empty;
    /// <summary>
    /// 存放工程文件的目录
    /// </summary>
    public string LocatedDir { get; set; }
    /// <summary>
    /// solution名字
    /// </summary>
    public string SlnName { get; set; }
    /// <summary>
    /// solution全名
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// This is set only near the end of InitSln's UI-thread block, and Save keeps sleeping until it
    /// becomes true.
    /// </summary>
    public bool IsLoaded { get; internal set; } = false;


    /// <summary>
    /// Returns false when Project is null as well as when there are no answers.
    /// </summary>
    public bool IsAnswer {
      get {
        return this.Project != null && this.Project.Answers.Count > 0;
      }
    }

    private List<string> ListSlnChanges = new List<string>();


    /// <summary>
    /// Returns whole seconds since the Unix epoch, in UTC, as text. InitSln uses it to name a fresh
    /// folder under WorkRoot. Two loads in the same second share a name, and InitSln then empties
    /// that folder by deleting and recreating it.
    /// </summary>
    private string GetTimeStamp() {
      return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString ();
    }


    /// <summary>
    /// Last() follows list order, not the highest No. With no answers this returns
    /// Project.CreateDate, and it throws if Project is null.
    /// </summary>
    public DateTime StartTime {
      get {
        return Project.Answers.Count > 0 ? Project.Answers.Last().Time : Project.CreateDate;
      }
    }

    /// <summary>
    /// SaveData and Save both lock on this object, so a cache save never overlaps zipping.
    /// </summary>
    private object SavingLocker = new object();

    /// <summary>
    /// Reset when InitSln finishes loading, and set both before and after the zip in each Save
    /// attempt.
    /// </summary>
    public DateTime LastSavedDt = DateTime.Now;

    public void CreateSln(string sln, GRegion region) {
      string template = region.范本;
      // In debug mode the template archive is first rebuilt by zipping a folder named after the 范本
      // file. That folder sits under "template" in the parent of AppRoot, and the archive is
      // stamped with a Project whose Builder is "Debug".
      if (ServiceManager.IsDebug) {
        var debugtemplate = Path.Combine(Directory.GetParent(ServiceManager.AppRoot).FullName,
          $@"template\{Path.GetFileNameWithoutExtension(region.范本)}");
        if (Directory.Exists(debugtemplate)) {
          GFileHelper.FileDelete(template);
          ZipHelper.ZipTemplate(debugtemplate, template, new Project {
            Builder = "Debug",
            BuildDate = DateTime.Now,
            专业标识 = region.专业标识,
          });
          if (File.Exists(region.范本模块)) {
            ZipHelper.ZipAdd(region.范本模块, template);//由于注入，只能产生额外的范本模块
          }
        }
      }
      // A missing template throws before anything is written to the sln path.
      if (!File.Exists(template)) {
        throw new Exception($@"[{Path.GetFileNameWithoutExtension(region.范本)}]模版不存在，请重新安装");
      }

      // The template's Project, read with ReadCommentBytes, gets a new GUID and the region's 专业标识,
      // 业务版本 and 限定软件版本 before being written to the copy.
      Project rootData = (Project)ZipHelper.ReadCommentBytes(template);
      rootData.GUID = GuidHelper.GetGuid();
      rootData.专业标识 = region.专业标识;
      rootData.业务版本 = region.业务版本;
      rootData.限定软件版本 = region.工程限定软件版本;

      //创建
      rootData.文件标识 = ServiceManager.ESlnSort;
      rootData.CreateDate = DateTime.Now;
      // InitModule has to run before RModule.Region.当前版本 is read. That version becomes both
      // CreateVers and UpdateVers, and UpdateDate equals CreateDate.
      ServiceManager.InitModule(region);
      rootData.CreateVers = ServiceManager.RModule.Region.当前版本;
      rootData.UpdateDate = rootData.CreateDate;
      rootData.UpdateVers = rootData.CreateVers;

      // The template is copied first and WriteComment then targets only the copy, so the template
      // keeps its own metadata.
      GFileHelper.FileCopy(template, sln);
      ZipHelper.WriteComment(sln, rootData);
    }

    public void InitSln(string sln, string zbfile = null) {
      //等待空间初始化
      ServiceManager.Updater.WaitStarted();
      // Dispatcher.Invoke runs the footer update on the UI thread and waits for it to finish.
      Application.Current.Dispatcher.Invoke(() => ServiceManager.WorkBenchService.FooterMsg = $@"正在加载工程...");
      this.Project = (Project)ZipHelper.ReadCommentBytes(sln);
      // A file whose 文件标识 differs from ESlnSort is rejected before any folder is touched.
      if (ServiceManager.ESlnSort != this.Project.文件标识) {
        throw new Exception("打开失败，文件或版本不支持");
      }

      // In debug mode, or when 限定软件版本 is false, the first loaded region with the same 专业标识 is
      // taken. Otherwise the region's 当前版本 must equal the file's CreateVers.
      GRegion region = null;
      if (ServiceManager.IsDebug) {
        region = ServiceManager.DicRegions.Values.FirstOrDefault(p => p.专业标识 == this.Project.专业标识);
      } else if (this.Project.限定软件版本) {
        // An obsolete CreateVers only triggers a warning, and loading goes on.
        if (ServiceManager.ObsoleteVers.ContainsKey(this.Project.专业标识) && ServiceManager.ObsoleteVers[this.Project.专业标识].Contains(this.Project.CreateVers)) {
          GMessageHelper.ShowWarningInfo("检测到当前文件为已停用历史版本\n需要重新创建文件，否则将不能生成！");
        }
        region = ServiceManager.AllRegions.FirstOrDefault(p => p.专业标识 == this.Project.专业标识 && p.当前版本 == this.Project.CreateVers);
        // With no exact version installed, a region that has an 升级地址 starts a download of the
        // CreateVers package. Region is not reassigned here, so the null check below still throws
        // after that call.
        if (region == null) {
          var latestEnableRegion = ServiceManager.DicRegions.Values.FirstOrDefault(p => p.专业标识 == this.Project.专业标识);
          if (latestEnableRegion == null || string.IsNullOrEmpty(latestEnableRegion.升级地址)) {
            throw new Exception(string.Format("需要[{0}]{1}版本业务包，请下载安装或联系运维人员。", this.Project.专业标识, this.Project.CreateVers));
          }
          GMessageHelper.ShowWarningInfo($@"软件版本不符合当前文件要求
需要下载{this.Project.CreateVers}版本业务包");
          ServiceManager.Updater.DownloadRegionBusinessPackage(latestEnableRegion.升级地址, latestEnableRegion.专业标识, this.Project.CreateVers);
        }
      } else {
        region = ServiceManager.DicRegions.Values.FirstOrDefault(p => p.专业标识 == this.Project.专业标识);
      }
      if (region == null) {
        throw new Exception(string.Format("未找到[{0}]{1}版本模块，请下载安装或联系运维人员。", this.Project.专业标识, this.Project.CreateVers));
      }

      // The chosen region is initialised and matched to the file before any working paths are set.
      ServiceManager.InitModule(region);
      ServiceManager.RModule.MatchSolution(sln);

      ServiceManager.InitWaitingModel.InitMsg = @"正在创建空间...";

      this.FullName = sln;
      this.SlnName = Path.GetFileNameWithoutExtension(sln);
      this.LocatedDir = Path.GetDirectoryName(sln);


      // A file without a GUID is given one here, and it is written into the archive on the next
      // Save along with Project.
      if (string.IsNullOrEmpty(this.Project.GUID))
        this.Project.GUID = GuidHelper.GetGuid();
      // WorkRoot has the form AppRoot\datas\solutions\<MD5 of the sln path>\<seconds>, so
      // reopening the same file gives a new folder.
      this.WorkRoot = Path.Combine(
        ServiceManager.AppRoot, "datas", "solutions", MD5Helper.GetMD5FromString(sln), GetTimeStamp());
      //每次答疑都是新目录，避免老目录被删除后程序异常
      string latestdir = this.Project.Answers.Count > 0 ? this.Project.Answers.OrderByDescending((Answer p) => p.No).First().Folder : "工程文件";
      // WorkDir points to the Folder of the answer with the highest No, or to "工程文件" when there
      // are none. For example, answers 1 and 2 select the folder of answer 2.
      this.WorkDir = Path.Combine(WorkRoot, latestdir);
      TempSwapDir = WorkRoot + "SWAP";
      // Deleting and then creating leaves an empty root even if a folder with the same timestamp
      // already exists.
      GFileHelper.DirectoryDelete(WorkRoot);
      GFileHelper.DirectoryCreate(WorkRoot);

      // The parent folder, without the timestamp, is registered for clearing, so every timestamped
      // copy of this solution is covered.
      ServiceManager.TempDirsClearOnQuit.Add(Path.Combine(
        ServiceManager.AppRoot, "datas", "solutions", MD5Helper.GetMD5FromString(sln)));


      ServiceManager.InitWaitingModel.InitMsg = @"正在解包文件...";
      // The whole archive unpacks into WorkRoot, so "工程文件" and every answer folder sit side by
      // side there.
      ZipHelper.UnZipFile(sln, WorkRoot, false);

      // When the region's 模块 differs from its 范本模块, the 范本模块 file found in WorkDir overwrites the
      // region's file.
      var moduleFileInWorkDir = Path.Combine(this.WorkDir, Path.GetFileName(region.范本模块));
      if (region.模块 != region.范本模块 && File.Exists(moduleFileInWorkDir)) {
        GFileHelper.FileCopy(moduleFileInWorkDir, region.范本模块);//如果不是项目模块，则需要解压工程中模块到项目模块文件
      }

      // Model creation, event hookup and the workbench rebuild run synchronously on the UI thread.
      // IsLoaded becomes true only here, which lets any waiting Save go ahead.
      Application.Current.Dispatcher.Invoke(() => {
        ServiceManager.InitWaitingModel.InitMsg = @"正在加载数据...";
        ServiceManager.RModule.CreateModel();
        // From this point, each DataChanged raise refreshes the workbench through
        // DataModelBase_DataChanged, and every InitSln call on this instance adds one more
        // handler.
        DataModel.DataChanged += DataModelBase_DataChanged;
        // zbfile is used only when the module is a GTBSolutionBase.
        if (!string.IsNullOrEmpty(zbfile) && ServiceManager.RModule is GTBSolutionBase) {
          (ServiceManager.RModule as GTBSolutionBase).SyncZBData(zbfile);
        }

        ServiceManager.InitWaitingModel.InitMsg = @"正在初始化界面...";
        // Both pad lists are emptied before InitWorkBench, so it starts from empty lists.
        ServiceManager.WorkBenchService.FlowPads.Clear();
        ServiceManager.WorkBenchService.ToolPads.Clear();
        ServiceManager.RModule.InitWorkBench();

        ServiceManager.MainWindowModel.LoadRegion(region);
        this.LastSavedDt = DateTime.Now;
        IsLoaded = true;
        ServiceManager.UpdateWorkBench();
        //文件打开完成后预热浏览器
        GTasker.Run(() => HtmlHelper.InitBrowser());
      });
      ServiceManager.LogOperation("Open");
      //更新最新访问文档
      RecentlyLogHelper.Solution.AddRecently(this.FullName);
    }


    /// <summary>
    /// 数据改变的响应
    /// </summary>
    /// <param name="sender"></param>
    private void DataModelBase_DataChanged(object sender) {
      // Errors are logged and not rethrown, so a failing refresh does not reach the code that
      // raised the change.
      try {
        ServiceManager.UpdateWorkBench();
            } catch (Exception ex) {
                ServiceManager.LoggerFacade.Error(ex);
      }
    }

    /// <summary>
    /// 创建答疑文件
    /// </summary>
    public void CreateAnswerFile() {
      ProgressBarTasker tasker = new ProgressBarTasker("创建", 10);
      tasker.ConsumingTime = 20;
      tasker.StartAsync(() => {
        try {
        ServiceManager.LogOperation("CreateAnswer");
        // The cache is saved first so that the folder copied below holds the current data.
        this.SaveData();
        // The new number is the count plus one. With answers 1 and 2, the new answer is 3 in
        // folder "答疑.3".
        int no = this.Project.Answers.Count + 1;

        Answer model = new Answer {
          No = no,
          Folder = $@"答疑.{no}",
                    //答疑被创建的时间，这个为后续可以直接定位答疑的位置
                    Time = DateTime.Now,
        };

        //拷贝文件
        string folder = Path.Combine(this.WorkRoot, model.Folder);
        // The current WorkDir, either "工程文件" or the previous answer folder, is copied, and then
        // its "答疑" subfolder is emptied by deleting and recreating it.
        GFileHelper.DirectoryCopy(this.WorkDir, folder);
        GFileHelper.DirectoryDelete(Path.Combine(folder, "答疑"));
        GFileHelper.DirectoryCreate(Path.Combine(folder, "答疑"));


        //新增答疑对象
        this.Project.Answers.Add(model);
        //更新当前工作目录
        this.WorkDir = Path.Combine(this.WorkRoot, model.Folder);
        // WorkDir switches to the new folder, and the answer is added to Project, before
        // CreateModel runs on the UI thread.
        Application.Current.Dispatcher.Invoke(() => {
          ServiceManager.RModule.CreateModel();
          ServiceManager.WorkBenchService.FlowPads.Clear();
          ServiceManager.WorkBenchService.ToolPads.Clear();
          ServiceManager.RModule.InitWorkBench();
          ServiceManager.UpdateWorkBench();
                    
                    // The cached 答疑次数 is set to the new answer count, and 是否已转换 is reset to false.
                    GCache.Current.是否已转换 = false;
                    GCache.Current.答疑次数 = ServiceManager.SlnService.CurrentSln.Project.Answers.Count;
          GMessageHelper.ShowSuccessInfo("创建完成");
        });
                } catch (Exception ex) {
                  // Any failure here, including one inside the UI-thread block, is logged and
                  // shown to the user.
                  ServiceManager.LogAndShow(ex);
                }
            });
    }

    /// <summary>
    /// 删除答疑文件
    /// </summary>
    public void DeleteAnswerFile() {
      ProgressBarTasker tasker = new ProgressBarTasker("删除", 10);
      tasker.ConsumingTime = 20;
      tasker.StartAsync(() => {
        try {
        // Max throws on an empty Answers list; the outer catch logs that error and shows it.
        int no = this.Project.Answers.Max(p => p.No);
        this.Project.Answers.RemoveAll(p => p.No == no);

        // The folder deleted is the current WorkDir, captured before WorkDir changes, not the
        // removed answer's Folder. It is deleted on a separate task after CloseAllDocument, so the
        // deletion can overlap the model rebuild below.
        string delpath = this.WorkDir;
        GTasker.Run(() => {
          try {
            GSignature.CloseAllDocument();
            GFileHelper.DirectoryDelete(delpath);
                        } catch (Exception ex) {
                            ServiceManager.LogAndShow(ex);
            }
        });
        //更新当前工作目录
        string curdir = this.Project.Answers.Count > 0 ? this.Project.Answers.OrderByDescending((Answer p) => p.No).First().Folder : "工程文件";
        // WorkDir falls back to the highest remaining answer, or to "工程文件" when none are left.
        this.WorkDir = Path.Combine(this.WorkRoot, curdir);

        Application.Current.Dispatcher.Invoke(() => {
          try {
            ServiceManager.RModule.CreateModel();
            ServiceManager.WorkBenchService.FlowPads.Clear();
            ServiceManager.WorkBenchService.ToolPads.Clear();
            ServiceManager.RModule.InitWorkBench();
            ServiceManager.UpdateWorkBench();
            GMessageHelper.ShowSuccessInfo("删除完成");
                    } catch (Exception ex) {
                        ServiceManager.LogAndShow(ex);
          }
        });
        ServiceManager.LogOperation("DeleteAnswer");
                } catch (Exception ex) {
                    ServiceManager.LogAndShow(ex);
                }
            });
        }


    /// <summary>
    /// Failures are logged and swallowed, so callers such as CreateAnswerFile carry on.
    /// </summary>
    public void SaveData() {
      try {
        lock (this.SavingLocker) {
          GCache.Save();
        }
      } catch (Exception e) {
        ServiceManager.LoggerFacade.Error("保存Data.xml异常", e);
      }
    }
    /// <summary>
    /// 保存solution
    /// </summary>
    internal void Save() {
      // The wait happens while the lock is held, so SaveData also blocks until IsLoaded is true.
      lock (this.SavingLocker) {
        //等待solution初始化完毕，否则属性值改动时会触发保存事件，保存无意义的空文件
        while (!this.IsLoaded) {
          System.Threading.Thread.Sleep(100);
        }
        // Allows up to three attempts: the first two failures are logged and retried after 100 ms,
        // and the third is rethrown.
        int num1 = 3;
        while (true) {
          // The temporary path is the solution path with its extension changed, so x.ext becomes
          // x.tmp in the same folder.
          string tempfile = Path.ChangeExtension(this.FullName, "tmp");
          try {
            ServiceManager.LogOperation("Save");
            this.LastSavedDt = DateTime.Now;
            GCache.Save();
            GFileHelper.FileDelete(tempfile);
            // All of WorkRoot is zipped together with Project, so every answer folder goes into
            // the file.
            ZipHelper.ZipFolder(
                Path.Combine(this.WorkRoot),
                tempfile,
                this.Project
            );
            // The solution file is touched only by this move, after zipping has succeeded.
            GFileHelper.FileMove(tempfile, this.FullName);
            this.LastSavedDt = DateTime.Now;
            break;
          } catch (Exception ex) {
            if (--num1 <= 0) {
              throw ex;
            }
            ServiceManager.LoggerFacade.Error(ex);
            System.Threading.Thread.Sleep(100);
          } finally {
            // This also runs after a successful break, and normally finds nothing left once the
            // move has been made.
            GFileHelper.FileDelete(tempfile);
          }
        }
      }
    }
  }
}
