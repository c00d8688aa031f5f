/*
 * Imports a clarification (答疑) package into the current project. UpdateDY asks the user for the
 * file, then runs the import as a progress-bar task. That task checks the package's zip comment
 * with AcceptZBFile, extracts the nested GEFile.zip and its Data.xml into temporary folders, and
 * rejects packages whose project number, project name or bid package (found by checkBidInfo)
 * differ from the current project. For a matching package it copies the 答疑次数 count, hands the
 * loaded model to the SyncData subscribers, unpacks everything into the work directory, copies it
 * over the tender folder with CopyDir, and renames the clarification PDF by that count.
 */
using DALMELIO.Framework;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// 答疑文件处理
    /// </summary>
    public class UpdateDYPageModel: NotifyModel
    {
        /// <summary>
        /// Subscribers receive the deserialized package model and the matching bid info. UpdateDY
        /// needs at least one subscriber.
        /// </summary>
        public delegate void SyncDataEvent(Model zbProjectModel, BidInfo zbBidInfo);
        public event SyncDataEvent SyncData;
    
        public UpdateDYPageModel()
        {

        }

        /// <summary>
        /// 答疑文件是否与本包匹配
        /// </summary>
        /// <param name="zbfile"></param>
        /// <returns></returns>
        public bool AcceptZBFile(string zbfile)
        {
            // Both the 专业标识 and 文件标识 values in the zip comment must match. Any exception, such as
            // an unreadable file, is logged and gives false.
            try
            {
                var zip = GIssuance.Zip.ReadComment(zbfile);
                if (zip.专业标识 != ServiceManager.Region.专业标识)
                    return false;

                if (zip.文件标识 != BidSort.ZhuangBei.Name())
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError("匹配采购文件", ex);
                return false;
            }
        }

        /// <summary>
        /// 招标文件是否包含当前项目的信息
        /// </summary>
        /// <param name="BidInfoList"></param>
        /// <returns></returns>
        public BidInfo checkBidInfo(ObservableCollection<BidInfo> BidInfoList)
        {
            // Returns the first entry whose name and code both equal the current project's.
            // Returns null when the list is null or empty, or when nothing matches.
            if (BidInfoList != null && BidInfoList.Count > 0)
            {
                foreach (BidInfo bi in BidInfoList)
                {
                    if (bi.标包名称 == DataModel<Model>.Current.项目信息.标包名称 && bi.标包编码 == DataModel<Model>.Current.项目信息.标包编码)
                    {
                        return bi;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Recursively copies the contents of srcPath into aimPath and overwrites existing files.
        /// For example, src\a\b.txt ends up as aim\a\b.txt. aimPath must be non-empty, because its
        /// last character is read.
        /// </summary>
        private void CopyDir(string srcPath, string aimPath)
        {
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加
                if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                    aimPath += Path.DirectorySeparatorChar;
                // 判断目标目录是否存在如果不存在则新建
                if (!Directory.Exists(aimPath))
                    Directory.CreateDirectory(aimPath);
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                //遍历所有的文件和目录
                foreach (string file in fileList)
                {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件

                    if (Directory.Exists(file))
                    {
                        CopyDir(file, aimPath + Path.GetFileName(file));
                    }
                    //否则直接Copy文件
                    else
                    {
                        File.Copy(file, aimPath + Path.GetFileName(file), true);
                    }
                }
            }
            catch (Exception)
            {

                // Rethrows the exception unchanged, so callers see the original error.
                throw;
            }

        }

        /// <summary>
        /// Returns false only when the dialog is cancelled. Otherwise it returns true as soon as
        /// the task has been started, whatever the import's outcome. Failures inside the task are
        /// logged and shown to the user, not returned.
        /// </summary>
        public bool UpdateDY(NavFlow aNavFlow)
        {
            try
            {
                var ofp = new Microsoft.Win32.OpenFileDialog();
                ofp.Filter = string.Format("文件(*{0})|*{0}", ServiceManager.Region.扩展名.答疑文件);
                var result = ofp.ShowDialog();
                if (!result.HasValue || !result.Value)
                    return false;
                var source = ofp.FileName;
                var pbar = new ProgressBarTasker("导入答疑文件", 10)
                {
                    ConsumingTime = 10
                };
                pbar.StartAsync(() =>
                {
                    try
                    {
                        pbar.Percent = 20;
                        if (!AcceptZBFile(source))
                            throw new Exception("非本项目答疑文件");
                        var tempDir1 = "";
                        var tempDir2 = "";
                        try
                        {
                            // Tick-based names with the suffixes 1 and 2 keep the two extractions
                            // in separate folders.
                            tempDir1 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DateTime.Now.Ticks.ToString() + "1");
                            var resourcesPath = ZipHelper.UnZipFindOneFile(source, tempDir1, "GEFile.zip");
                            if (string.IsNullOrEmpty(resourcesPath) || !File.Exists(resourcesPath))
                                throw new Exception("答疑文件中缺失GEFile.zip");

                            tempDir2 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DateTime.Now.Ticks.ToString() + "2");
                            var datafile = ZipHelper.UnZipFindOneFile(resourcesPath, tempDir2, "Data.xml");
                            if (string.IsNullOrEmpty(datafile) || !File.Exists(datafile))
                                throw new Exception("答疑文件中缺失Data.xml");
                            pbar.Percent = 40;

                            //加载资料文件
                            var model = XmlSchemaHelper.DESerializer<Model>(File.ReadAllText(datafile));
                            //看是否是本项目的答疑文件
                            if (DataModel<Model>.Current.项目信息.项目编号 != model.项目信息.项目编号 || DataModel<Model>.Current.项目信息.项目名称 != model.项目信息.项目名称)
                                throw new Exception("非本项目答疑文件");
                            var testbidinfo = checkBidInfo(model.标包信息列表);
                            if (testbidinfo == null)
                                throw new Exception("当前答疑文件不包含当前标段的信息，不能更新");

                            ServiceManager.WorkBenchService.OpenPage(aNavFlow);

                            // The count is copied before SyncData runs and before the PDF name
                            // below is built from it.
                            DataModel<Model>.Current.答疑次数 = model.答疑次数;

                            // With no subscribers the event is null, so this line throws and the
                            // import ends as a failure shown to the user.
                            var sync = new SyncDataEvent(SyncData.Invoke);
                            sync(model, testbidinfo);

                            pbar.Percent = 50;
                            //将资源文件和答疑文件复制到工作目录中去
                            var targetDir = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书");
                            var sourceTemp = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "答疑文件");
                            GFileHelper.DirectoryUnLock(targetDir, 5);
                            // The whole package is unpacked into the work directory's 答疑文件 folder,
                            // which is not deleted afterwards. The nested GEFile.zip is unpacked
                            // under it as a GEFile subfolder, and then everything is copied over
                            // the tender folder.
                            ZipHelper.UnZipFile(source, sourceTemp);
                            pbar.Percent = 70;
                            ZipHelper.UnZipFile(resourcesPath, Path.Combine(sourceTemp, "GEFile"));
                            CopyDir(sourceTemp, targetDir);
                            // For example, a count of 2 gives ...\GEFile\答疑文件2.pdf. The unnumbered
                            // PDF from the package replaces any file with that name; if the
                            // package has no unnumbered PDF, nothing is renamed.
                            string dyfile = targetDir + "\\GEFile\\答疑文件" + DataModel<Model>.Current.答疑次数.ToSafeString("") + ".pdf";
                            string dyfile2 = targetDir + "\\GEFile\\答疑文件.pdf";
                            if (File.Exists(dyfile2))
                            {
                                if (File.Exists(dyfile)) File.Delete(dyfile);
                                File.Move(dyfile2, dyfile);
                            }
                            pbar.Percent = 100;
                            ServiceManager.WorkBenchService.OpenPage(aNavFlow);
                        }
                        finally
                        {
                            // Both temporary folders are removed whether the import succeeded or
                            // failed.
                            if (!string.IsNullOrEmpty(tempDir1) && Directory.Exists(tempDir1))
                            {
                                Directory.Delete(tempDir1, true);
                            }
                            if (!string.IsNullOrEmpty(tempDir2) && Directory.Exists(tempDir2))
                            {
                                Directory.Delete(tempDir2, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogAndShow("导入失败", ex);
                    }
                }, false);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex, "");
            }
            return true;
        }

    }
}
