/*
 * Holds the state of one open solution and moves it between a packed archive on disk and a working
 * folder under the system temp path. InitSln either extracts an existing archive or copies a
 * template folder for a new one, then reloads DataModel, reads 地区/行业/专业 from 设置, optionally merges
 * a tender Data.xml, saves, loads addins and raises the opened notification. ReLoadAnswerFile
 * merges an answer archive into the already-open WordDir. Save writes Data.xml and zips all of
 * TempDir back into LocatedDir. Most shared state lives in GEB7ServiceManager services and
 * DataModel, so WordDir must be set before any DataModel work.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using Ionic.Zip;
using System.Windows;

using Newtonsoft.Json.Schema;
using DALMELIO.Core.Controls;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Web.UI;
using System.Xml.XPath;
using System.Windows.Threading;
using ICSharpCode.Core;

namespace DALMELIO.Core{
    [Serializable]
    public class GEB7Sln : DispatcherObject {
        /// <summary>
        /// Set true by Save only while the semaphore is held and reset in its finally block.
        /// </summary>
        private bool _isSaveing;

        /// <summary>
        /// Starts equal to TempDir; InitSln moves it into a 答疑列表 subfolder when one exists, and
        /// Data.xml is read and written here.
        /// </summary>
        public string WordDir { get; set; }

        /// <summary>
        /// Reads the WordDir of the service's current solution, not this instance's; when that
        /// WordDir is a 答疑列表 subfolder, the parent is 答疑列表 itself.
        /// </summary>
        public string AnswerListDir {
            get { return Directory.GetParent(GEB7ServiceManager.SlnService.CurrentSln.WordDir).FullName; }
        }
        /// <summary>
        /// Root folder that Save zips; it keeps its value when WordDir moves to a subfolder.
        /// </summary>
        public string TempDir { get; set; }

        public string LocatedDir { get; set; }

        public string SlnName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Cache for RegionConfig; the Region setter clears it.
        /// </summary>
        JObject _region_config;
        /// <summary>
        /// Loaded lazily from Config.json in the region template folder. If the file is missing the
        /// value stays null and the file is checked again on the next read.
        /// </summary>
        public JObject RegionConfig {
            get {
                if(_region_config == null) {
                    string regionJsonCfg = Path.Combine( GetRegionTemplate(),"Config.json");
                    if(File.Exists(regionJsonCfg)) {
                        var cfg = File.ReadAllText(regionJsonCfg);
                        _region_config = JsonConvert.DeserializeObject<JObject>(cfg);
                    }
                }
                return _region_config;
            }
        }

        /// <summary>
        /// Returns the first profs entry whose name equals Profession inside the first industrys
        /// entry whose name equals Industry, or null when there is no match.
        /// </summary>
        public JObject ProfConfig {
            get {
                foreach(var industry in RegionConfig["industrys"] as JArray) {
                    if(industry["name"].ToString() == Industry) {
                        foreach(var prof in industry["profs"] as JArray) {
                            JObject profObj = (JObject)prof;
                            if(profObj["name"].ToString() == Profession) {
                                return profObj;
                            }
                        }
                    }
                }
                return null;
            }
        }

        string _region;
        public string Region {
            get {
                return _region;
            }
            // Clearing _region_config makes the next RegionConfig read use the new region's
            // template. The loop then sets SlnDsc from the matching entry in Template["regions"];
            // if no entry matches, SlnDsc is left unchanged.
            set {
                _region = value;
                
                _region_config = null;
                foreach(var region in GEB7ServiceManager.SlnService.Template["regions"] as JArray) {
                    if(region["name"].ToString().Equals(value)) {
                        if(region["title"]!=null) {
                            // The title object is indexed by the text of SlnType, so each solution
                            // type can carry its own description.
                            var slnDsc = (region["title"][GEB7ServiceManager.SlnService.SlnType.ToSafeString()]).ToSafeString();
                            GEB7ServiceManager.OptionsService.options.SlnDsc =string.IsNullOrEmpty(slnDsc)?"": slnDsc; 
                        }
                        else {
                            // Used when the region entry has no title: the description follows
                            // options.SlnType.
                            GEB7ServiceManager.OptionsService.options.SlnDsc = GEB7ServiceManager.OptionsService.options.SlnType == "投标" ?"电子投标书制作工具" : "电子招标书制作工具";

                        }

                        break;
                    }
                }
            }
        }

        public string Industry { get; set; }
        public string Industry2 { get; set; }

        public string Profession { get; set; }

        /// <summary>
        /// Industry2 and Profession are joined with no separator, so Industry2 "A" and Profession
        /// "B" give the folder "AB". If the direct path is missing, the same path under a SlnType
        /// folder is returned without checking that it exists.
        /// </summary>
        public string GetSlnTemplatePath() {
            string path = string.Empty;
            if(Industry2 != null && !Industry2.Equals(string.Empty)) {
                path = Path.Combine(GetRegionTemplate(), Industry, Industry2 + Profession);
                if(!Directory.Exists(path)) {
                    path = Path.Combine(GetRegionTemplate(),GEB7ServiceManager.SlnService.SlnType.ToSafeString(), Industry, Industry2 + Profession);
                }
            } else {
                path = Path.Combine(GetRegionTemplate(), Industry, Profession);
                if(!Directory.Exists(path)) {
                    path = Path.Combine(GetRegionTemplate(), GEB7ServiceManager.SlnService.SlnType.ToSafeString(), Industry, Profession);
                }
            }
            return path;
        }

        /// <summary>
        /// Reads the value named by Region under the DALMELIO key. If that is not an existing
        /// folder, the GTB7 or GZB7 key is tried by SlnType, and the result is empty when neither
        /// has it.
        /// </summary>
        public string GetRegionTemplate() {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DALMELIO\Template");
            string regionpath = "";
            if(rk != null) {
                regionpath = rk.GetValue(Region).ToSafeString();
            }
            // Directory.Exists is false for an empty string, so a missing key or value also leads
            // to the second lookup.
            if(!Directory.Exists(regionpath)) {
                rk = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GTB7\Template") : Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GZB7\Template");                
                if(rk != null) {
                    regionpath = rk.GetValue(Region).ToSafeString();
                }
            }
            return regionpath;
        }

        public string GetDataPath() {
            return Path.Combine(WordDir, "Data.xml");
        }

        /// <summary>
        /// IsInitialization stays false until InitSln or ReLoadAnswerFile finishes, so a Save
        /// before then returns without writing anything.
        /// </summary>
        public GEB7Sln() : base(){
            IsInitialization = false;
        }

        /// <summary>
        /// Addin load failures are logged as warnings and not rethrown, so opening still completes.
        /// </summary>
        public void InitAddins() {
            try {
                GEB7ServiceManager.LoadAddins();
            } catch(Exception ex) {
                GEB7ServiceManager.LogServ.Warn(ex.Message);
            }
        }

        public bool IsInitialization { get; set; }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, rounded by Convert.ToInt64; it gives each
        /// open its own temp subfolder.
        /// </summary>
        private string GetTimeStamp() {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public void PostOpenSln(string slnName, string tmp) {
            // Raises the service's opened notification with null sender and arguments.
            GEB7ServiceManager.SlnService.OnSlnOpened(null, null);
         }

        /// <summary>
        /// Prepares a fresh temp folder, fills it, syncs settings and tender data, then saves. Any
        /// exception inside the try is logged and rethrown as a new Exception carrying only the
        /// message, and in that case InitAddins, IsInitialization and PostOpenSln are skipped.
        /// </summary>
        public void InitSln(string fullName, string srcName=null) {
            try {
                SlnName = Path.GetFileNameWithoutExtension(fullName);
                LocatedDir = Path.GetDirectoryName(fullName);
                FullName = fullName;
                // The layout is temp/DALMELIO/<MD5 of SlnName>/<timestamp>; the delete below
                // empties the folder in case it already exists.
                this.TempDir = Path.Combine(Path.GetTempPath(), "DALMELIO", MD5Helper.CreateMD5Hash(SlnName), GetTimeStamp());
                if(Directory.Exists(TempDir))
                    Directory.Delete(TempDir, true);
                Directory.CreateDirectory(TempDir);
                WordDir = TempDir;
                if(File.Exists(fullName)) {
                    // Encoding.Default is used to decode entry names.
                    using(ZipFile zip = ZipFile.Read(fullName, new ReadOptions {
                        Encoding = Encoding.Default
                    })) {
                        // The trailing separator stops a sibling folder such as ...\123abc from
                        // passing a prefix check against ...\123.
                        string baseDir = Path.GetFullPath(WordDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        foreach(var file in zip) {
                            string targetPath = Path.GetFullPath(Path.Combine(WordDir, file.FileName));
                            // An entry whose full path falls outside WordDir, for example one
                            // named with "..\", is logged and skipped.
                            if(!targetPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) {
                                GEB7Logger.Error("InitSln: skipped entry " + file.FileName);
                                continue;
                            }
                            file.Extract(WordDir, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                } else {
                    //同步设置同步数据时，不需要解压缩
                    if(!GEB7SyncDataService.IsRegSync) {
                        if(!string.IsNullOrEmpty(srcName)) {
                            ZipHelper.UnZipFile(srcName, Path.Combine(WordDir, "招标书"));
                        }
                    }
                    // Template files are copied into WordDir before ReLoad, so the DataModel reads
                    // that follow happen after the template data is in place.
                    FileHelper.CopyDirectory(GetSlnTemplatePath() + "\\", this.WordDir);
                    DataModel.ReLoad();

                    DataModel resource_model = new DataModel("设置");
                    // The version is stamped into 设置 before the first SaveData.
                    resource_model.SetValue("版本", GEB7ServiceManager.WorkBenchService.Version, false);

                    //创建解决方案的时候的同步问题
                    if(GEB7SyncDataService.IsRegSync) {
                        try {
                            GEB7SyncDataService.Init(srcName);
                            GEB7SyncDataService.SyncData();
                        } catch(Exception) {
                            GEB7Logger.Info("GEB7SyncDataService.SyncData() Exception.");
                            throw;
                        }
                    }
                    SaveData();
                }
                // If 答疑列表 has subfolders, WordDir switches to the last one GetDirectories returns
                // and the solution is marked as an answer file; later Data.xml access uses that
                // folder.
                if(Directory.Exists(Path.Combine(this.WordDir,"答疑列表"))) {
                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(this.WordDir,"答疑列表"));
                    if(dir.GetDirectories().Length!=0) {
                        this.WordDir= dir.GetDirectories()[dir.GetDirectories().Length-1].FullName;
                        GEB7ServiceManager.SlnService.IsAnswerFile = true;
                    }
                }
                // The cache is cleared and DataModel reloaded so the settings below are read from
                // the final WordDir.
                GEB7ServiceManager.WorkBenchService.Cache.Clear();
                DataModel.ReLoad();
                var model = new DataModel("设置");
                // Region is set first because its setter resets RegionConfig and updates SlnDsc.
                this.Region = model.GetValue("地区").ToString();
                this.Industry = model.GetValue("行业").ToString();
                this.Profession = model.GetValue("专业").ToString();
                GEB7ServiceManager.WorkBenchService.RegionType = Region;
                GEB7ServiceManager.WorkBenchService.ProfessionType = Profession;
                GEB7ServiceManager.SlnService.ShowMessageOnStart(null, null);

   
                // For 投标 solutions, 工具版本 in the tender's 项目信息.xml must equal the tool version
                // exactly; a mismatch throws and the open is aborted through the outer catch.
                string projectInfoPath = Path.Combine(WordDir, "招标书", "项目信息.xml");
                if(File.Exists(projectInfoPath)) {
                    XmlDocument projectInfo = new XmlDocument();
                    projectInfo.Load(projectInfoPath);
                    string toolVersion = projectInfo.SelectSingleNode("项目信息/工具版本").InnerText;
                    if(GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 && toolVersion != GEB7ServiceManager.WorkBenchService.Version)
                        throw new Exception(string.Format("工具版本{0}与招标文件版本{1}不兼容", GEB7ServiceManager.WorkBenchService.Version, toolVersion));
                }

                // Tender data merge: 基本信息 is always copied. Multi-section solutions first prune
                // the tender document to the current section, while single-section ones copy only
                // 评标办法. Extensions.Combine and TenderDataToBidder follow.
                if(!GEB7SyncDataService.IsRegSync) {
                    if(!String.IsNullOrEmpty(srcName)) {
                        string tempDataXmlPath = Path.Combine(this.WordDir, "招标书", "GEFile", "Data.xml");
                        if(File.Exists(tempDataXmlPath)) {
                            XmlDocument tempDataXmlDoc = new XmlDocument();
                            tempDataXmlDoc.Load(tempDataXmlPath);
                            SysTenderBasicInfoToBiderXML(tempDataXmlDoc, model.GDoc());//基本信息
                            if(GEB7ServiceManager.WorkBenchService.IsMul_Section) {
                                SysDataFromTenderDataXml(tempDataXmlDoc, model.GDoc());
                            } else {
                                SysDataFromTenderDataXmlToBiderXML(tempDataXmlDoc, model.GDoc());
                            }
                            DALMELIO.Core.Util.Extensions.Combine(model.GDoc(), tempDataXmlDoc);
                            TenderDataToBidder();
                        }
                        DataModel resource_model = new DataModel("设置");
                        resource_model.SetValue("工程类型", GEB7ServiceManager.SlnService.SlnType,false);

                    }
                }


                // The version is written again so that the final save records the running tool's
                // version.
                DataModel resource_model_1 = new DataModel("设置");
                resource_model_1.SetValue("版本", GEB7ServiceManager.WorkBenchService.Version,false);

                SaveData();
            } catch(Exception ex) {
                GEB7Logger.Error("InitSln:" + ex.Message);
                throw new Exception(ex.Message);
            }
            InitAddins();
            IsInitialization = true;
            PostOpenSln(fullName, WordDir);
        }

        /// <summary>
        /// Looks up interfackVersion for the current Industry and Profession. A matching profession
        /// with no interfackVersion does not end the search. Any exception, such as a null
        /// RegionConfig, gives an empty string.
        /// </summary>
        public string GetConfVersion() {
            string confVersion = string.Empty;
            bool isFind = false;
            try {
                foreach(var industry in RegionConfig["industrys"]) {
                    if(isFind)
                        break;
                    if(this.Industry.Equals(industry["name"].ToString())) {                        
                        foreach(var prof in industry["profs"]) {
                            if(this.Profession.Equals(prof["name"].ToString())) {
                                if(prof["interfackVersion"] != null) {
                                    confVersion = prof["interfackVersion"].ToString();
                                    isFind = true;
                                    break;
                                }
                            }
                        }
                       
                    }
                }
            } catch {
                confVersion = string.Empty;
            }
            return confVersion;
        }

        /// <summary>
        /// configVersion is "low~high", and the result is true when low &lt;= currentVersion &lt;=
        /// high. Example: "1.2.*~1.4.*" with "1.3.0" compares 1.2.0 &lt;= 1.3.0 and 1.3.0 &lt;=
        /// 1.4.2147483647, so it returns true. A missing '~' or an unparsable part returns false.
        /// </summary>
        private bool CheckBetweenCompatible(string currentVersion, string configVersion) {
            bool result = false;
            try {
                string[] arrver = configVersion.Split('~');
                if(CheckGreaterCompatible(arrver[0], currentVersion)&&CheckGreaterCompatible(currentVersion, arrver[1])) {
                    result = true;
                }

            } catch {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// "*" becomes 0 on the small side and int.MaxValue on the large side, so a wildcard
        /// component matches any value at that position. Parse errors return false.
        /// </summary>
        private bool CheckGreaterCompatible(string smallVersion,string largeVersion) {
            bool result = false;
            try {
                smallVersion = smallVersion.Replace("*","0");
                largeVersion = largeVersion.Replace("*", int.MaxValue.ToSafeString());
                System.Version versionSmall = new System.Version(smallVersion);
                System.Version versionLarge = new System.Version(largeVersion);
                if(versionSmall <= versionLarge) {
                    result = true;
                }

            } catch {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Both sides map "*" to 0, so "1.2.*" equals "1.2.0" but not "1.2.5".
        /// </summary>
        private bool CheckEqualCompatible(string smallVersion, string largeVersion) {
            bool result = false;
            try {
                smallVersion = smallVersion.Replace("*", "0");
                largeVersion = largeVersion.Replace("*", "0");
                System.Version versionSmall = new System.Version(smallVersion);
                System.Version versionLarge = new System.Version(largeVersion);
                if(versionSmall == versionLarge) {
                    result = true;
                }

            } catch {
                result = false;
            }
            return result;
        }


        public void SysAllDataFromTenderDataXmlToBiderDataXML(XmlDocument docOfTender, XmlDocument docOfBider) {
            // Replaces all of the bidder root's content with the tender's.
            docOfBider.DocumentElement.InnerXml = docOfTender.DocumentElement.InnerXml;
        }

        public void SysDataFromTenderDataXmlToBiderXML(XmlDocument docOfTender, XmlDocument docOfBider) {
            // Copies only the 评标办法 subtree; the bidder document must already have that node.
            docOfBider.DocumentElement.SelectSingleNode("评标办法").InnerXml = docOfTender.DocumentElement.SelectSingleNode("评标办法").InnerXml;
        }

        /// <summary>
        /// Static so that other code can reuse it; both node names default to 基本信息 and can differ
        /// between the two documents.
        /// </summary>
        public static void SysTenderBasicInfoToBiderXML(XmlDocument docOfTender,XmlDocument docOfBider,string TenderBasicInfoName="基本信息",string BidBasicInfoName = "基本信息") {
            XmlNode tenderNode = docOfTender.DocumentElement.SelectSingleNode(TenderBasicInfoName);
            docOfBider.DocumentElement.SelectSingleNode(BidBasicInfoName).InnerXml = tenderNode.InnerXml;
        }
        /// <summary>
        /// The tender document is pruned to the current section before copying. step holds the last
        /// stage reached and is included in the rethrown message.
        /// </summary>
        public void SysDataFromTenderDataXml(XmlDocument docOfTender, XmlDocument docOfBider) {
            string step = string.Empty;
            try { 
                //删除以前的评标办法
                DeleteEvalueatNodesByGUID(docOfTender);
                step = "开始同步评标办法";
                docOfBider.DocumentElement.SelectSingleNode("评标办法").InnerXml = docOfTender.DocumentElement.SelectSingleNode("评标办法").InnerXml;
                step = "同步评标办法ok";
                DeleteBidPackageNodesByGUID(docOfTender);//删除投标人数据中， 没有的标包信息    
                step = "开始同步基本信息/标包信息";
                docOfBider.DocumentElement.SelectSingleNode("基本信息/标包信息").InnerXml = docOfTender.DocumentElement.SelectSingleNode("基本信息/标包信息").InnerXml;
                if(docOfBider.DocumentElement.SelectSingleNode("投标基本信息") != null) {
                    docOfBider.DocumentElement.SelectSingleNode("投标基本信息/标包信息").InnerXml = docOfTender.DocumentElement.SelectSingleNode("基本信息/标包信息").InnerXml;
                }
                step = "同步 基本信息/标包信息 ok";

            } catch (Exception ex) {
                throw new NotImplementedException("SysDataFromTenderDataXml :"+ step +" Reason:"+ ex.Message);
            }
        }

        /// <summary>
        /// Removes root-level 评标办法 nodes whose GUID differs from Section_GUID, while nodes without
        /// a GUID are kept. The node list is copied first so children can be removed during the
        /// loop.
        /// </summary>
        public void DeleteEvalueatNodesByGUID(XmlDocument doc) {            
            var evaluationNodes = doc.DocumentElement.SelectNodes("评标办法");
            foreach(XmlNode node in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<XmlNode>(evaluationNodes))) {
                if(node.Attributes["GUID"] != null && !node.GetValue("GUID").Equals(GEB7ServiceManager.WorkBenchService.Section_GUID)) {
                    doc.DocumentElement.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Two passes. Controls whose Visible expression evaluates to false are removed along with
        /// the data node named by their Path. Then 标包信息/Item entries whose GUID differs from
        /// Section_GUID are removed. Failures are rethrown with the message.
        /// </summary>
        public void DeleteBidPackageNodesByGUID(XmlDocument doc) {
            try {
                string path = string.Empty;
                var controlNodes = doc.DocumentElement.SelectNodes("基本信息/标包信息/Extension/Controls/Control");
                foreach(XmlNode node in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<XmlNode>(controlNodes))) {
                    TempDataModel model = new TempDataModel(node);
                    string visible = string.Empty;
                    if(node.Attributes["Visible"] != null) {
                        // An absent Visible attribute leaves the empty string, which goes to
                        // ToSafeBoolean with true as its fallback argument.
                        visible = model.Calucate(model.Node, model.GetValue("Visible").ToString());
                    }
                    if(!visible.ToSafeBoolean(true)) {//判断是否可见，如果不可见
                        doc.DocumentElement.SelectSingleNode("基本信息/标包信息/Extension/Controls").RemoveChild(node);
                        path = model.GetValue("Path").ToString();
                        XmlNode node1 = doc.DocumentElement.SelectSingleNode("基本信息/标包信息/" + path);
                        doc.DocumentElement.SelectSingleNode("基本信息/标包信息").RemoveChild(node1);
                        
                    }
                }

                //移除具体的标包信息
                var bidderPackageNodes = doc.DocumentElement.SelectNodes("基本信息/标包信息/标包信息/Item");
                foreach(XmlNode node in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<XmlNode>(bidderPackageNodes))) {
                    string guid = node.GetValue("GUID").ToString();
                    if(!GEB7ServiceManager.WorkBenchService.Section_GUID.Equals(guid)) {
                        doc.DocumentElement.SelectSingleNode("基本信息/标包信息/标包信息").RemoveChild(node);
                    }
                }
            } catch (Exception ex) {
                throw new NotImplementedException("DeleteBidPackageNodesByGUID Exception Reason:"+ ex.Message);
            }
           
        }
        
        /// <summary>
        /// Applies an answer archive to the solution that is already open, so WordDir must already
        /// be set. Errors are logged and not rethrown. The extracted 招标书Temp folder is deleted in
        /// finally whether or not the work succeeds.
        /// </summary>
        public void ReLoadAnswerFile(string fullName,string srcName=null) {
            try {
                // Takes the text after the last backslash up to its last dot: "C:\a\b.x.GTB7"
                // gives SlnName "b.x" and LocatedDir "C:\a".
                SlnName = fullName.Substring(fullName.LastIndexOf("\\") + 1).Substring(0, fullName.Substring(fullName.LastIndexOf("\\") + 1).LastIndexOf("."));
                LocatedDir = fullName.Substring(0, fullName.LastIndexOf("\\"));
                FullName = fullName;
                if(!String.IsNullOrEmpty(srcName)){
                    //解压缩答疑的zip文件到文档的目录下
                    ZipHelper.UnZipFile(srcName, Path.Combine(this.WordDir,"招标书Temp"));
                }

                if(!Directory.Exists(Path.Combine(this.WordDir, "招标书"))) {
                    Directory.CreateDirectory(Path.Combine(this.WordDir, "招标书"));
                }

                DataModel model = new DataModel("更新答疑");
                // For a new answer, the PDF is numbered from CurrentDataAnswerNo (3 gives
                // 答疑文件3.pdf) and the whole archive is also extracted over 招标书. Otherwise only the
                // PDF is copied, numbered from CurrentCheckAnswerNo.
                if(model.GetValueAsBoolean("IsNew")) {
                    int currentDataNo = model.GetValueAsInt("CurrentDataAnswerNo");
                    string tempAnserFileName = "答疑文件" + currentDataNo + ".pdf";
                    FileHelper.Copy(Path.Combine(this.WordDir, "招标书Temp", "GEFile", "答疑文件.pdf"), Path.Combine(this.WordDir, "招标书", "答疑文件", tempAnserFileName), true);
                    ZipHelper.UnZipFile(srcName, Path.Combine(this.WordDir, "招标书"));
                } else {
                    int currentCheackNo = model.GetValueAsInt("CurrentCheckAnswerNo");
                    string tempAnserFileName = "答疑文件" + currentCheackNo + ".pdf";

                    if(!Directory.Exists(Path.Combine(this.WordDir, "招标书", "答疑文件"))) {
                        Directory.CreateDirectory(Path.Combine(this.WordDir, "招标书", "答疑文件"));
                    }

                    FileHelper.Copy(Path.Combine(this.WordDir, "招标书Temp", "GEFile", "答疑文件.pdf"), Path.Combine(this.WordDir, "招标书", "答疑文件", tempAnserFileName), true);
                }

                #region 数据替换
                GEB7ServiceManager.WorkBenchService.Cache.Clear();
                DataModel.ReLoad();
                var innerModel = new DataModel("设置");
                this.Region = innerModel.GetValue("地区").ToString();
                this.Industry = innerModel.GetValue("行业").ToString();
                this.Profession = innerModel.GetValue("专业").ToString();


                // Merges the tender's 评标办法 and other data, saves, then clears FilePath on each
                // list flagged 答疑是否重新导入 and replaces 答疑列表 before saving again.
                if(!String.IsNullOrEmpty(srcName)) {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Path.Combine(this.WordDir, "招标书", "GEFile", "Data.xml"));
                    SysDataFromTenderDataXmlToBiderXML(doc, innerModel.GDoc());
                    DALMELIO.Core.Util.Extensions.Combine(innerModel.GDoc(), doc);
                    SaveData();
                    XmlNode node = doc.SelectSingleNode("DALMELIO");
                    DataModel qdModel = new DataModel("清单");
                    // FilePath is cleared only when the tender node exists, carries the attribute,
                    // and that attribute reads as true.
                    if(node.SelectSingleNode("清单/招标/招标清单") != null && node.SelectSingleNode("清单/招标/招标清单").Attributes["答疑是否重新导入"] != null && node.SelectSingleNode("清单/招标/招标清单").GetValueAsBoolean("答疑是否重新导入")) {
                        ((XmlElement)qdModel.Node.SelectSingleNode("清单/招标/招标清单")).SetAttribute("FilePath", string.Empty);
                    }
                    if(node.SelectSingleNode("清单/控制价/控制价清单") != null && node.SelectSingleNode("清单/控制价/控制价清单").Attributes["答疑是否重新导入"] != null && node.SelectSingleNode("清单/控制价/控制价清单").GetValueAsBoolean("答疑是否重新导入")) {
                        ((XmlElement)qdModel.Node.SelectSingleNode("清单/控制价/控制价清单")).SetAttribute("FilePath", string.Empty);
                    }
                    if (node.SelectSingleNode("编制答疑/答疑列表") != null) {
                        DataModel answerModel = new DataModel("编制答疑/答疑列表");
                        answerModel.Node.InnerXml = node.SelectSingleNode("编制答疑/答疑列表").InnerXml;
                    }                 
                    SaveData();
                }
                #endregion
                // Autosave ticks every 60 s on a thread-pool thread and runs SaveData on this
                // object's dispatcher thread. Disabling the timer during SaveData keeps a slow
                // save from overlapping the next tick.
                var timer = new System.Timers.Timer(60000);
                timer.Elapsed += (sender, e) => {
                    timer.Enabled = false;
                    Dispatcher.Invoke(new Action(SaveData));
                    timer.Enabled = true;
                };
                timer.AutoReset = true;
                timer.Enabled = true;
                InitAddins();
                IsInitialization = true;
                PostOpenSln(fullName, WordDir);
                

            } catch(Exception ex) {
                GEB7Logger.Error("ReLoadAnswerFile"+ex.Message);
            } finally {
                //被解压的招标书要删除
                string tempTenderFileDir = Path.Combine(this.WordDir, "招标书Temp");
                if(Directory.Exists(tempTenderFileDir)) {
                    Directory.Delete(tempTenderFileDir, true);
                }
            }

        }

        /// <summary>
        /// Binary semaphore that lets only one Save write the archive at a time.
        /// </summary>
        private Semaphore _saveSem = new Semaphore(1, 1);

        public void SaveData() {
            // DataModel(null) yields the whole data document, which is written to WordDir; that
            // may be a 答疑列表 subfolder rather than TempDir.
            new DataModel(null).GDoc().Save(Path.Combine(WordDir, "Data.xml"));
        }

        /// <summary>
        /// Does nothing before initialization. Saves Data.xml and open documents, then zips TempDir
        /// into LocatedDir. The extension is GTB7 for 投标 and GZB7 otherwise, or GPT7/GPZ7 when
        /// IsGovernmentProcurement is "是". Exceptions are logged and rethrown.
        /// </summary>
        public void Save() {
            try {
                if(!IsInitialization) {
                    return;
                }

                SaveData();
                DocumentHelper.SaveAllFile();
                using(ZipFile file = new ZipFile(Encoding.Default)) {
                    // A threshold of -1 turns off DotNetZip's parallel deflate.
                    file.ParallelDeflateThreshold = -1;
                    while(_isSaveing) {
                    }
                    // The contents of TempDir go into the archive root, matching how InitSln
                    // extracts into TempDir.
                    file.AddDirectory(TempDir);

                    string destPath = this.LocatedDir;
                    // A backslash is appended only when LocatedDir does not already end with one.
                    if(LocatedDir.LastIndexOf(@"\") != LocatedDir.Length - 1)
                        destPath += @"\";

                    _saveSem.WaitOne();
                    _isSaveing = true;
                    try {
                        string isGovermentStr = GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement;
                        string SlnFilePath = string.Empty;
                        if(GEB7ServiceManager.SlnService.SlnType.CompareTo(SlnEnum.投标) == 0) {
                            SlnFilePath = Path.Combine(destPath, SlnName + ".GTB7");
                        } else {
                            SlnFilePath = Path.Combine(destPath, SlnName + ".GZB7");
                        }
                        if("是".Equals(isGovermentStr)) {                        
                            if(GEB7ServiceManager.SlnService.SlnType.CompareTo(SlnEnum.投标) == 0) {
                                SlnFilePath = Path.Combine(destPath, SlnName + ".GPT7");
                            } else {
                                SlnFilePath = Path.Combine(destPath, SlnName + ".GPZ7");
                            }
                        }
                        file.Save(SlnFilePath);                    
                    } finally {
                        // The flag is reset and the semaphore released even when file.Save throws.
                        _isSaveing = false;
                        _saveSem.Release();
                    }
                }
            } catch (Exception ex) {
                GEB7Logger.Error("将解决方案打包save:"+ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Only the folder and base name are taken from fullName, because Save chooses the
        /// extension. For a 投标 solution that is not government procurement, "D:\p\new.zip" is
        /// written as "D:\p\new.GTB7".
        /// </summary>
        public void SaveAs(string fullName) {
            SlnName = fullName.Substring(fullName.LastIndexOf("\\") + 1).Substring(0, fullName.Substring(fullName.LastIndexOf("\\") + 1).LastIndexOf("."));
            LocatedDir = fullName.Substring(0, fullName.LastIndexOf("\\"));
            FullName = fullName;
            GEB7ServiceManager.WorkBenchService.Title = FullName;
            Save();
        }
        /// <summary>
        /// 招标文件到投标文件数据转化
        /// </summary>
        private void TenderDataToBidder() {
            // Reads Data.xml from <temp>ZBTempFile\GEFile. If it has 开标一览表信息, that node replaces
            // the bidder's copy. The ZBTempFile folder is deleted in finally either way.
            string _tmp = Path.GetTempPath() + "ZBTempFile\\";
            try {
                if(Directory.Exists(_tmp)) {
                    string zb_data = _tmp + "GEFile\\Data.xml";
                    XmlDocument doc = new XmlDocument();
                    doc.Load(zb_data);
                    //开标一览表
                    if(doc.SelectSingleNode("DALMELIO/投标基本信息/开标一览表信息") != null) {
                        DataModel SysTemporary = new DataModel("投标基本信息");
                        XmlNode zbNode = doc.SelectSingleNode("DALMELIO/投标基本信息/开标一览表信息");
                        XmlNode tbNode = SysTemporary.GNode().SelectSingleNode("投标基本信息/开标一览表信息");
                        // ImportNode makes a deep copy owned by the bidder document; ReplaceChild
                        // only accepts nodes from the same document.
                        XmlNode importNode = SysTemporary.GNode().OwnerDocument.ImportNode(zbNode,true);
                        SysTemporary.GNode().SelectSingleNode("投标基本信息").ReplaceChild(importNode, tbNode);
                    }
                }
            } finally {
                //删除临时目录
                if(Directory.Exists(_tmp)) {
                    Directory.Delete(_tmp, true);
                }
            }
        }
    }
}
