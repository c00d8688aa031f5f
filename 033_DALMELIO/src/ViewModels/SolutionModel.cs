/*
 * Drives creating and opening tender and bid solutions. It lists the installed region templates
 * and cascades the region, industry and profession choices into the shared solution and workbench
 * services. It also checks, unpacks and reads a tender archive to seed a new bid. Assigning Region
 * reloads the industries, which assigns Industry and so reloads the professions, so one assignment
 * refreshes all three lists. Archive readers unzip into a named temp folder that each
 * GetTempFolder call empties first, so every read must follow its own extraction. For a bid,
 * section or group dialogs set the section GUID and union-bid permission; the static create
 * methods then initialise the solution, write the bidder's values, rebuild the bid-format trees
 * and save on the dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Xml;
using System.Collections.Generic;
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Solution;
using System.Text.RegularExpressions;
namespace DALMELIO.ViewModels
{
    /// <summary>
    /// 解决方案基本信息
    /// </summary>
    public class SolutionModel : ViewModel
    {
        private string _region;
        private string _industry, _industry2;
        private string _profession;
        private string _projectName;
        private string _srcProject;
        /// <summary>
        /// Passed by ref to CheckZBFile inside SaveHandler, which resets it to false and sets it
        /// only when the tender's BIM setting equals "应用". SaveHandler then writes it as the
        /// Visible value of the BIM file node.
        /// </summary>
        private bool IsUseBIM = false;
        /// <summary>
        /// Whether the bidder chose a union bid. SaveHandler writes the union flag as true only
        /// when this and _canUseUniteTB are both true.
        /// </summary>
        private bool _uniteTB;
        /// <summary>
        /// Whether the tender permits a union bid. The SrcProject setter sets it for single-section
        /// tenders, and the selection-dialog handlers set it for the chosen section or group.
        /// </summary>
        private bool _canUseUniteTB;



        #region MulSelectionInfo

        /// <summary>
        /// 标段（标包）列表
        /// </summary>
        public List<SelectionInfo> list_SelectionInfo = new List<SelectionInfo>();

        #endregion


        //安全证书
        private string CAissuer, CAkeyUsage;

        /// <summary>
        /// Regions whose template folder exists on disk, in template order. Only InitRegions fills
        /// it, and the Regions getter re-runs InitRegions when it is empty.
        /// </summary>
        private List<Node> _regions = new List<Node>();
        private bool _regionVisible = true;
        private List<Node> _industrys = new List<Node>();
        private List<Node> _professions = new List<Node>();
        /// <summary>
        /// Written into several bid data nodes by SaveHandler, UpdateAnswerFile and, through its
        /// parameter, CreateTB. SaveHandler refuses to continue when it is null or "".
        /// </summary>
        private string _tendererName;

        public SolutionModel()
        {
            // Region loading runs at construction. Building the model therefore throws
            // ApplicationException when no region template is found; otherwise Region, the
            // industry list and the profession list are filled through the setter chain.
            this.InitRegions();
        }


        /// <summary>
        /// Builds the region list from the template's "regions" array. A region is kept only when
        /// the registry names an existing folder for it under HKEY_CURRENT_USER, with the region
        /// name as the value name. The first kept region is then selected.
        /// </summary>
        private void InitRegions()
        {
            foreach (JToken regionInfo in GEB7ServiceManager.SlnService.Template["regions"] as JArray)
            {
                string rName = (regionInfo["name"]).ToString();
                // The government-procurement option and the solution type (bid or tender) choose
                // which pair of registry keys is searched.
                string IsGPB = GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement;
                string RegKeyName = string.Empty;
                string RegKeyName_Z = string.Empty;
                if ("是".Equals(IsGPB))
                {
                    RegKeyName = @"SOFTWARE\GPB7\Template";
                    RegKeyName_Z = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? @"SOFTWARE\GPT7\Template" : @"SOFTWARE\GPZ7\Template";
                }
                else
                {
                    RegKeyName = @"SOFTWARE\DALMELIO\Template";
                    RegKeyName_Z = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? @"SOFTWARE\GTB7\Template" : @"SOFTWARE\GZB7.6\Template";
                }
                // The key chosen by solution type is read first. When it is absent or its value is
                // not an existing directory, the general key below is tried instead.
                var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegKeyName_Z);
                string regValue = "";
                if (regKey != null)
                {
                    regValue = regKey.GetValue(rName).ToSafeString();
                }
                // Fallback: regValue is replaced only when the first lookup did not yield an
                // existing folder, so a valid specific entry wins over the general one.
                if (!Directory.Exists(regValue))
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegKeyName);
                    if (regKey != null)
                    {
                        regValue = regKey.GetValue(rName).ToSafeString();
                    }
                }

                // Regions without an installed template folder are skipped silently. They never
                // appear in the list and cannot be selected.
                if (Directory.Exists(regValue))
                {
                    Node reg = new Node();
                    reg.Name = (regionInfo["name"]).ToString();
                    this._regions.Add(reg);
                }
            }

            // With no installed region there is nothing to select, so construction fails here and
            // no industry or profession lists are built.
            if (this._regions.Count <= 0)
            {
                throw new ApplicationException("未安装模板，请先安装！");
            }
            // A single region needs no choice, so the region selector is hidden. For example, one
            // installed region gives Count 1 and RegionVisible becomes false.
            if (this._regions.Count <= 1)
            {
                this.RegionVisible = false;
            }
            // Assigning through the property, not the field, runs the Region setter:
            // WorkBenchService.RegionType is updated and InitIndustrys runs, which in turn selects
            // an industry and a profession.
            this.Region = this._regions[0].Name;
        }

        /// <summary>
        /// Rebuilds the industry list from the current region's RegionConfig and selects the first
        /// enabled industry. That selection runs the Industry setter and therefore InitProfessions.
        /// </summary>
        private void InitIndustrys()
        {
            // The solution's Region is set before RegionConfig and GetRegionTemplate are read
            // below.
            GEB7ServiceManager.SlnService.CurrentSln.Region = this.Region;
            JObject info = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig;
            List<Node> ins = new List<Node>();
            // Without a region config the list becomes null and Industry keeps its previous value,
            // since the selection step below is skipped.
            if (info == null)
            {
                Industrys = null;
                return;
            }
            // A non-empty "ReName" in the region config is copied to the solution service. An
            // empty or missing one leaves the service's previous value in place.
            if (info["ReName"] !=null&&info["ReName"].ToString() != "")
            {
                GEB7ServiceManager.SlnService.ReName = (info["ReName"]).ToString();
            }
            foreach (JToken inds in info["industrys"])
            {
                Node ind = new Node();
                ind.Name = (inds["name"]).ToString();
                ind.Enable = inds["enable"].ToSafeBoolean(false);
                // An industry marked enabled stays enabled only if at least one of its professions
                // is enabled and has a Data.xml under region template/industry/profession. For
                // example, professions A (enabled, no Data.xml) and B (enabled, Data.xml present)
                // leave the industry enabled through B.
                if (ind.Enable)
                {
                    ind.Enable = false;
                    foreach (JToken pros in inds["profs"])
                    {
                        string config = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(), ind.Name, (pros["name"]).ToString(), "Data.xml");
                        if (pros["enable"].ToSafeBoolean(false) && File.Exists(config))
                        {
                            ind.Enable = true;
                            break;
                        }
                    }
                }
                // Each industry's icon is a pack resource named after the industry.
                ind.Uri = "/DALMELIO.Share;Component/Images/regions/" + ind.Name + ".png";
                ins.Add(ind);
            }
            Industrys = ins;
            // The first enabled industry is selected. When none is enabled, Find returns null and
            // Industry is set to null, which leaves the profession list empty.
            if (Industrys.Count > 0)
            {
                var selected = Industrys.Find(s => (s.Enable).ToSafeBoolean(true));
                Industry = selected?.Name;
            }
        }

        /// <summary>
        /// Rebuilds the profession list for the industry held in _industry and selects the first
        /// enabled one. Every profession of that industry is listed, including disabled ones.
        /// </summary>
        private void InitProfessions()
        {
            GEB7ServiceManager.SlnService.CurrentSln.Region=this.Region;
            JObject info = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig;
            List<Node> pros = new List<Node>();
            if (info == null)
            {
                Professions = null;
                return;
            }
            foreach (JToken indus in info["industrys"])
            {
                // Only the config entry whose name equals the current industry contributes. A null
                // or unknown industry matches nothing and yields an empty list.
                if (indus["name"].ToSafeString().Equals(this._industry))
                {
                    foreach (JToken profs in indus["profs"])
                    {
                        Node pro = new Node();
                        pro.Name = (profs["name"]).ToString();
                        // The template path uses the solution's Industry, which the Industry
                        // setter assigns just before calling this method, so it names the same
                        // industry as _industry.
                        string config = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(),
                            GEB7ServiceManager.SlnService.CurrentSln.Industry,
                            pro.Name,
                        "Data.xml");
                        // A profession is selectable only when the config enables it and its
                        // Data.xml exists. This mirrors the test InitIndustrys uses to enable an
                        // industry.
                        pro.Enable = profs["enable"].ToSafeBoolean(false) && File.Exists(config);
                        pros.Add(pro);
                    }
                }
            }
            // When the list is empty, Profession keeps its old value. When the list is non-empty
            // but nothing is enabled, Profession becomes null and that null is pushed to the
            // solution and workbench.
            Professions = pros;
            if (Professions.Count > 0)
            {
                var selected = Professions.Find(s => (s.Enable).ToSafeBoolean(true));
                Profession = selected?.Name;
            }
        }

        #region 属性

        /// <summary>
        /// 区域列表
        /// </summary>
        public List<Node> Regions
        {
            get
            {
                // The list is re-initialised lazily when empty. The re-run may throw
                // ApplicationException, and it also reselects the first region.
                if (_regions == null || _regions.Count == 0)
                {
                    this.InitRegions();
                }
                return _regions;
            }
            set
            {
                this.SetProperty(ref _regions, value);
            }
        }

        /// <summary>
        /// 地区
        /// </summary>
        public string Region
        {
            get
            {
                return _region;
            }
            set
            {
                // The setter always reloads industries, even when the value is unchanged, so
                // reassigning the same region resets Industry and Profession to their first
                // enabled entries.
                this.SetProperty(ref _region, value);
                GEB7ServiceManager.WorkBenchService.RegionType = this._region;
                this.InitIndustrys();
            }
        }

        /// <summary>
        /// 区域下拉框显示
        /// </summary>
        public bool RegionVisible
        {
            get
            {
                return _regionVisible;
            }
            set
            {
                this.SetProperty(ref _regionVisible, value);
            }
        }




        /// <summary>
        /// 行业
        /// </summary>
        public string Industry
        {
            get
            {
                return _industry;
            }
            set
            {
                // Stores the industry, copies it to the current solution, then rebuilds
                // professions. The copy must come first because InitProfessions builds its
                // template paths from the solution's Industry.
                this.SetProperty(ref _industry, value);
                GEB7ServiceManager.SlnService.CurrentSln.Industry = value;
                this.InitProfessions();
            }
        }
        /// <summary>
        /// 行业列表
        /// </summary>
        public List<Node> Industrys
        {
            get { return _industrys; }
            set
            {
                this.SetProperty(ref _industrys, value);
            }
        }

        /// <summary>
        /// 行业2
        /// </summary>
        public string Industry2
        {
            get
            {
                return _industry2;
            }
            set
            {
                // Unlike Industry, this only stores the value and copies it to the solution; no
                // list is reloaded.
                this.SetProperty(ref _industry2, value);
                GEB7ServiceManager.SlnService.CurrentSln.Industry2 = value;
            }
        }


        /// <summary>
        /// 专业
        /// </summary>
        public string Profession
        {
            get { return _profession; }
            set
            {
                // The profession is pushed both to the solution and to
                // WorkBenchService.ProfessionType, the same pair of targets that CreateZB and Open
                // set directly.
                this.SetProperty(ref _profession, value);
                GEB7ServiceManager.SlnService.CurrentSln.Profession = value;
                GEB7ServiceManager.WorkBenchService.ProfessionType = value;
            }
        }

        public List<Node> Professions
        {
            get { return _professions; }
            set
            {
                this.SetProperty(ref _professions, value);
            }
        }

        public List<string> RecentlyUsedSlns
        {
            // Builds a new list on each read. It keeps the first item of every recent entry whose
            // second item equals the current solution type's string form, so tender and bid
            // solutions see separate recent lists.
            get
            {
                List<string> recentRegions = new List<string>();
                foreach (var tuple in GEB7ServiceManager.SlnService.RecentlyUsedSlns)
                {
                    if (tuple.Item2.Equals(GEB7ServiceManager.SlnService.SlnType.ToSafeString()))
                    {
                        recentRegions.Add(tuple.Item1);
                    }
                }
                return recentRegions;
            }
        }
        #region Menu


        /// <summary>
        /// 工程名称
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                // Trailing whitespace is dropped before storing, so "Road A  " is stored as "Road
                // A". Leading spaces are kept.
                this.SetProperty(ref _projectName, value.TrimEnd());
            }
        }



        #endregion

        #endregion


        #region 基本方法

        /// <summary>
        /// Returns a folder path that ends with a separator and is always empty. An existing folder
        /// is deleted with its contents and recreated, so a second call with the same name discards
        /// whatever the first extraction left. Callers append file names directly to the result.
        /// </summary>
        private static string GetTempFolder(string TempFolderName)
        {
            // Under the user's temp folder, where TempDataModel and GEB7Sln.TenderDataToBidder read the tender.
            String TempFolder = Path.GetTempPath();
            TempFolder = TempFolder + TempFolderName + Path.DirectorySeparatorChar;
            if (!Directory.Exists(TempFolder))
            {
                Directory.CreateDirectory(TempFolder);
            }
            else
            {
                Directory.Delete(TempFolder, true);
                Directory.CreateDirectory(TempFolder);
            }
            return TempFolder;
        }

        /// <summary>
        /// Reads the tender archive to find whether it has several sections, packages or groups,
        /// fills list_SelectionInfo, and shows the matching selection dialog. The dialog's save
        /// handler records the chosen GUID. TempDataModel reads from the extracted folder, so the
        /// unzip must come first.
        /// </summary>
        public void InitMulSelection(string ZBFile)
        {
            string TempFolder = GetTempFolder("ZBTempFile");
            try
            {

                if (File.Exists(ZBFile))
                {
                    ZipHelper.UnZipFile(ZBFile, TempFolder);
                    // The file name is appended to the folder path, which already ends with a
                    // separator. Every step below runs only when the archive contains
                    // GEFile/Data.xml.
                    if (File.Exists(TempFolder + Path.Combine("GEFile", "Data.xml")))
                    {
                        //检查是否是多标段项目
                        TempDataModel.ReLoad();
                        // TempDataModel is reloaded so it reads the archive just extracted rather
                        // than a previously cached tender.
                        GEB7ServiceManager.WorkBenchService.IsMul_Section = new TempDataModel("设置").GetValue("是否多标段").ToSafeBoolean();
                        if (GEB7ServiceManager.WorkBenchService.IsMul_Section)
                        {
                            // The list is cleared so earlier entries do not remain when another
                            // tender is loaded.
                            list_SelectionInfo.Clear();
                            string path = string.Empty;
                            TempDataModel Temp = new TempDataModel("基本信息/标包信息");
                            // Chooses the item path: each control's Template is taken as the
                            // candidate, and the first control whose Visible expression evaluates
                            // true replaces it with its Path and stops. If no control is visible,
                            // the last control's Template is used; with no controls the path is ""
                            // and items are read from "/Item".
                            foreach (XmlNode node in Temp.Node.SelectNodes("Extension/Controls/Control"))
                            {
                                TempDataModel data = new TempDataModel((XmlNode)node);
                                path = (data.GetValue("Template").ToString());
                                if (data.Calucate(data.Node, data.GetValue("Visible").ToString()).ToSafeBoolean())
                                {
                                    path = (data.GetValue("Path").ToString());
                                    break;
                                }
                            }
                            foreach (XmlNode node in Temp.Node.SelectNodes(path + "/Item"))
                            {
                                string pingbiaoname = string.Empty;
                                // Evaluation-method name fallback: use the item's own child when
                                // present. Otherwise use the project-level method, or the
                                // method-name field when only that exists.
                                if (node.SelectSingleNode("评标办法") == null)
                                {
                                    if (new TempDataModel("基本信息/项目情况/评标办法").Node != null)
                                    {
                                        pingbiaoname = new TempDataModel("基本信息/项目情况").GetValue("评标办法").ToString();
                                    }
                                    else
                                        if (new TempDataModel("基本信息/项目情况/评标办法名称").Node != null)
                                    {
                                        pingbiaoname = new TempDataModel("基本信息/项目情况").GetValue("评标办法名称").ToString();
                                    }
                                }
                                else
                                {
                                    pingbiaoname = node.GetValue("评标办法");
                                }
                                // If the name is still empty, it is read from the
                                // evaluation-method block whose GUID attribute equals this item's
                                // GUID.
                                if (string.IsNullOrEmpty(pingbiaoname))
                                {
                                    pingbiaoname = new TempDataModel("评标办法[@GUID='" + node.GetValue("GUID") + "']/设置/基本信息/评标办法").GetValueAsString("Value");
                                }
                                // Package name and code are preferred. When the package value is
                                // an empty string, the section name or number is used instead.
                                list_SelectionInfo.Add(new SelectionInfo()
                                {
                                    Guid = node.GetValue("GUID"),
                                    BidName = node.GetValue("标包名称") == String.Empty ? node.GetValue("标段名称") : node.GetValue("标包名称"),
                                    BidCode = node.GetValue("标包编码") == String.Empty ? node.GetValue("标段编号") : node.GetValue("标包编码"),
                                    EvaluationName = pingbiaoname
                                });
                            }
                            // The dialog is modal and owned by the main window. Section_GUID is
                            // set only if the dialog raises OnSaved.
                            GetbidInfos(Application.Current.MainWindow);
                        }
                        // The grouping mode is read independently of the multi-section flag. If
                        // both apply, the list is cleared again and a second dialog follows the
                        // first.
                        GEB7ServiceManager.WorkBenchService.IsMul_Group = new TempDataModel("基本信息/项目情况").GetValue("标段划分").ToSafeString();
                        // Group mode lists groups with their union-permission value, and the group
                        // dialog's handler uses that value to set CanUseUniteTB.
                        if (GEB7ServiceManager.WorkBenchService.IsMul_Group.Equals("分组招标"))
                        {
                            list_SelectionInfo.Clear();
                            string path = string.Empty;
                            TempDataModel Temp = new TempDataModel("基本信息/标段组别");
                            foreach (XmlNode node in Temp.Node.SelectNodes("Extension/Controls/Control"))
                            {
                                TempDataModel data = new TempDataModel((XmlNode)node);
                                path = (data.GetValue("Template").ToString());
                                if (data.Calucate(data.Node, data.GetValue("Visible").ToString()).ToSafeBoolean())
                                {
                                    path = (data.GetValue("Path").ToString());
                                    break;
                                }
                            }
                            foreach (XmlNode node in Temp.Node.SelectNodes(path + "/Item"))
                            {
                                list_SelectionInfo.Add(new SelectionInfo()
                                {
                                    Guid = node.GetValue("GUID"),
                                    GroupName = node.GetValue("组别名称"),
                                    GroupCode = node.GetValue("组别编号"),
                                    IsUnion = node.GetValue("是否允许联合体")
                                });
                            }
                            GetbidGroupInfos(Application.Current.MainWindow);
                        }
                        else if (GEB7ServiceManager.WorkBenchService.IsMul_Group.Equals("标段招标"))
                        {
                            // Section mode lists sections with name, number, main content and
                            // union permission, then opens the section dialog.
                            list_SelectionInfo.Clear();
                            string path = string.Empty;
                            TempDataModel Temp = new TempDataModel("基本信息/标段信息");
                            foreach (XmlNode node in Temp.Node.SelectNodes("Extension/Controls/Control"))
                            {
                                TempDataModel data = new TempDataModel((XmlNode)node);
                                path = (data.GetValue("Template").ToString());
                                if (data.Calucate(data.Node, data.GetValue("Visible").ToString()).ToSafeBoolean())
                                {
                                    path = (data.GetValue("Path").ToString());
                                    break;
                                }
                            }
                            foreach (XmlNode node in Temp.Node.SelectNodes(path + "/Item"))
                            {
                                list_SelectionInfo.Add(new SelectionInfo()
                                {
                                    Guid = node.GetValue("GUID"),
                                    BidName = node.GetValue("标段名称"),
                                    BidCode = node.GetValue("标段编号"),
                                    BidContent = node.GetValue("标段主要内容"),
                                    IsUnion = node.GetValue("是否允许联合体")
                                });
                            }
                            GetbidParaInfos(Application.Current.MainWindow);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // The error is logged with its message and rethrown. PreCreateTB catches it, shows
                // it and clears SrcProject.
                GEB7Logger.Error("InitMulSelection:" + Ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Extracts the tender and searches the installed region configs for one that matches it;
        /// the search sets Region, Industry, Profession and Industry2 on the way. It returns false
        /// with a message when no region matches or an exception occurs, and false with Errormess
        /// untouched when the file does not exist.
        /// </summary>
        public bool InitAddinRegionInfo(string ZBFile, ref string Errormess)
        {
            bool flag = false;
            string TempFolder = GetTempFolder("ZBTempFile");
            try
            {
                if (File.Exists(ZBFile))
                {
                    ZipHelper.UnZipFile(ZBFile, TempFolder);
                    //初始化地区和行业信息
                    JArray regions = GEB7ServiceManager.SlnService.Template["regions"] as JArray;
                    // The folder passed on is the fresh extraction just made;
                    // InitRegionAndIndustryData loads its files by relative names taken from the
                    // config.
                    flag = InitRegionAndIndustryData(TempFolder, regions);
                    if (!flag)
                    {
                        Errormess = "招标文件不合法或已损坏，无法导入！";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Errormess = "项目地区信息加载失败：" + ex.Message;
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Validates a tender archive and prepares its Data.xml for bidding. It requires signature
        /// and content files, verifies the signature, adds opening-bid-summary columns, reports BIM
        /// use through IsUseBIM and, when the signing settings demand it, requires the
        /// bill-of-quantities files. A missing file's name is put in Errormess.
        /// </summary>
        public static bool CheckZBFile(string ZBFile, ref string Errormess, ref bool IsUseBIM)
        {
            string TempFolder = GetTempFolder("ZBTempFile");
            try
            {
                if (File.Exists(ZBFile))
                {
                    ZipHelper.UnZipFile(ZBFile, TempFolder);
                    var regions = GEB7ServiceManager.SlnService.Template["regions"];
                    string datafilepath = TempFolder + Path.Combine("GEFile", "Data.xml");
                    if (File.Exists(datafilepath))
                    {
                        //CA认证信息
                        datafilepath = TempFolder + "CAInfo.xml";
                        if (!File.Exists(datafilepath))
                        {
                            Errormess = Path.GetFileName(datafilepath);
                            return false;
                        }
                        // The inner archive is looked up as GEFile.zip and then, through
                        // ChangeExtension, as GEFile.gzbs. The name reported for a missing archive
                        // is always "GEFile.zip".
                        string ZipFileName = TempFolder + "GEFile.zip";
                        if (!File.Exists(ZipFileName))
                        {
                            ZipFileName = Path.ChangeExtension(ZipFileName, "gzbs");
                            if (!File.Exists(ZipFileName))
                            {
                                Errormess = "GEFile.zip";
                                return false;
                            }
                        }
                        XmlDocument xmlDoc = new XmlDocument();
                        // datafilepath names CAInfo.xml at this point, so the signature lookups
                        // below search that document.
                        xmlDoc.Load(datafilepath);
                        string msignature = string.Empty;
                        XmlNode node = null;
                        // Two root forms are accepted. Under "CA信息" only the "文件数字信息" child is
                        // tried; under "CAInfo" that child is tried first and "FileDigitalSignal"
                        // second.
                        if (xmlDoc.SelectSingleNode("CA信息") != null) node = xmlDoc.SelectSingleNode("CA信息").SelectSingleNode("文件数字信息");
                        else if (xmlDoc.SelectSingleNode("CAInfo") != null)
                        {
                            node = xmlDoc.SelectSingleNode("CAInfo").SelectSingleNode("文件数字信息");
                            if (node == null) node = xmlDoc.SelectSingleNode("CAInfo").SelectSingleNode("FileDigitalSignal");
                        }

                        if (node != null)
                        {
                            // The signature comes from the node's "数字签名" attribute when present.
                            // Otherwise it is the whole inner text of a FileDigitalSignal node, or
                            // else the text of a "数字签名" child element.
                            if (node.Attributes["数字签名"] != null)
                                msignature = node.GetValue("数字签名").ToString();
                            else
                                if (node.Name.Equals("FileDigitalSignal"))
                                msignature = node.InnerText;
                            else
                                msignature = node.SelectSingleNode("数字签名").InnerText;
                            // The signature is checked against the inner archive found above,
                            // either the .zip or the .gzbs file.
                            SecurityHelper.VerifySign(ZipFileName, msignature);
                        }

                        if (!File.Exists(datafilepath))
                        {
                            Errormess = "Data.xml";
                            return false;
                        }

                        // The tender project XML and the tender PDF are both required inside
                        // GEFile. Each check reports only the missing file's name.
                        datafilepath = TempFolder + Path.Combine("GEFile", "招标项目.xml");
                        if (!File.Exists(datafilepath))
                        {
                            Errormess = Path.GetFileName(datafilepath);
                            return false;
                        }

                        datafilepath = TempFolder + Path.Combine("GEFile", "招标文件.pdf");
                        if (!File.Exists(datafilepath))
                        {
                            Errormess = Path.GetFileName(datafilepath);
                            return false;
                        }

                        // Data.xml is reloaded into the same XmlDocument, replacing the CA
                        // document before the opening-bid-summary columns are built.
                        datafilepath = TempFolder + Path.Combine("GEFile", "Data.xml");
                        xmlDoc.Load(datafilepath);
                        XmlNode node1 = xmlDoc.SelectSingleNode("DALMELIO/设置开标一览表/开标一览表");
                        XmlNode node2 = xmlDoc.SelectSingleNode("DALMELIO/投标基本信息/开标一览表信息");
                        XmlNode Controls = node2.GetExtensionNode("Controls");
                        XmlNode ControlTemplate = node2.GetExtensionNode("ControlTemplate/Control");
                        XmlNode ItemTemplate = node2.GetExtensionNode("ItemTemplate/Item");
                        // Each visible item of the tender's opening-bid-summary settings yields
                        // one control, appended to the bid-info Controls extension, and one Item
                        // row, appended to the bid-info node. An item that throws is skipped and
                        // the others still run.
                        if (node1 != null && node2 != null)
                        {
                            foreach (XmlNode nodeItem in node1.SelectNodes("Item"))
                            {
                                try
                                {
                                    TempDataModel nodeData = new TempDataModel(nodeItem);
                                    string nodeIsVisible = nodeData.Calucate(nodeData.Node, nodeData.GetValue("Visible").ToString());
                                    // Items with no Visible attribute are always included.
                                    // Otherwise the evaluated expression decides, and a result
                                    // that is not a valid boolean counts as true.
                                    if (nodeItem.Attributes["Visible"] == null || nodeIsVisible.ToSafeBoolean(true))
                                    {
                                        string lName = nodeItem.GetValue("列名称");
                                        string lName2 = lName;
                                        XmlElement newXmlElement = ControlTemplate.CloneNode(true) as XmlElement;
                                        newXmlElement.SetAttribute("Path", "Item[@Name='" + lName + "']");
                                        XmlNode lNameNode = nodeItem.SelectSingleNode("列名称");
                                        if (nodeItem.SelectSingleNode("单位") != null && !string.IsNullOrEmpty(nodeItem.SelectSingleNode("单位").GetValue("Value")))
                                        {
                                            // The unit is appended to the display template. For
                                            // example, column "Price" with unit "CNY" gives
                                            // template "Price(CNY)", while Path still uses
                                            // "Price".
                                            lName2 = lName + "(" + nodeItem.SelectSingleNode("单位").GetValue("Value") + ")";
                                        }
                                        // The "1"-suffixed attributes on the column-name node
                                        // override the defaults: Template1 replaces the display
                                        // text, and Type1 and Editable1 are copied as Type and
                                        // Editable. DType is copied unchanged.
                                        if (lNameNode.Attributes["Template1"] != null)
                                        {
                                            newXmlElement.SetAttribute("Template", lNameNode.GetValue("Template1"));
                                        }
                                        else
                                        {
                                            newXmlElement.SetAttribute("Template", lName2);
                                        }
                                        if (lNameNode.Attributes["Type1"] != null)
                                        {
                                            newXmlElement.SetAttribute("Type", lNameNode.GetValue("Type1"));
                                        }
                                        if (lNameNode.Attributes["Editable1"] != null)
                                        {
                                            newXmlElement.SetAttribute("Editable", lNameNode.GetValue("Editable1"));
                                        }
                                        if (lNameNode.Attributes["DType"] != null)
                                        {
                                            newXmlElement.SetAttribute("DType", lNameNode.GetValue("DType"));
                                        }
                                        Controls.AppendChild(newXmlElement);

                                        // Rows come from the item template; the row's Name must
                                        // equal the name in the control's Path so the two match
                                        // up.
                                        XmlElement newXmlElement1 = ItemTemplate.Clone() as XmlElement;
                                        newXmlElement1.SetAttribute("Name", lName);
                                        if (nodeItem.SelectSingleNode("类型") != null)
                                        {
                                            string lType = nodeItem.SelectSingleNode("类型").GetValue("Value");
                                            newXmlElement1.SetAttribute("Type", lType);
                                        }
                                        InitExtraAttribute(nodeItem, newXmlElement1);
                                        node2.AppendChild(newXmlElement1);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        // The extended Data.xml is written back to the extracted copy in the temp
                        // folder, not into the tender archive.
                        xmlDoc.Save(datafilepath);
                        IsUseBIM = false;
                        XmlNode Use_BIM = xmlDoc.SelectSingleNode("DALMELIO").SelectSingleNode("评标办法/设置/基本信息/是否应用BIM技术");
                        if (Use_BIM != null && Use_BIM.GetValue("Value").Equals("应用"))
                        {
                            IsUseBIM = true;
                        }
                        //开始检测标书文件是否真实存在，条件是签章控制文件为true
                        string szzjk = xmlDoc.SelectSingleNode("DALMELIO").SelectSingleNode("签章").SelectSingleNode("签章文件目录").SelectSingleNode("招标").SelectSingleNode("工程量清单").GetValue("Value");
                        // Both conditions must hold for the bill-of-quantities files to be
                        // required: the signing value and MustHave, with a missing or unparsable
                        // MustHave counting as true.
                        bool hasmust = false;
                        if (xmlDoc.SelectSingleNode("DALMELIO/签章/签章文件目录/招标/工程量清单") != null)
                            hasmust = xmlDoc.SelectSingleNode("DALMELIO/签章/签章文件目录/招标/工程量清单").GetValue("MustHave").ToSafeBoolean(true);
                        if (szzjk.ToSafeBoolean() & hasmust)
                        {
                            {
                                datafilepath = TempFolder + Path.Combine("GEFile", "工程量清单.xml");
                                if (!File.Exists(datafilepath))
                                {
                                    Errormess = Path.GetFileName(datafilepath);
                                    return false;
                                }

                                datafilepath = TempFolder + Path.Combine("GEFile", "工程量清单.pdf");
                                if (!File.Exists(datafilepath))
                                {
                                    Errormess = Path.GetFileName(datafilepath);
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            }
            finally
            {
                // This runs on every exit, including success, so Errormess always carries the
                // wrapping text. Callers show it only when the method returns false.
                Errormess = "招标书检验失败：" + Errormess + "文件丢失！请重新选择正确的招标书文件！";
            }
        }


        /// <summary>
        /// Tries every region in turn. Assigning Region reloads that region's config and lists, and
        /// each config entry's "region" file and path are then tested against the extracted tender.
        /// On the first entry whose attribute contains the fixed region literal, the industry,
        /// profession and optional second industry are set from the tender.
        /// </summary>
        public bool InitRegionAndIndustryData(string TempFolder, JArray regions)
        {
            bool flag = false;
            bool find = false;
            try
            {
                foreach (JToken region in regions)
                {
                    // Once a region has matched, the outer loop stops after that region even if
                    // applying its values failed. The remaining entries of the matching region are
                    // still tried.
                    if (find)
                        break;
                    // Through the setter this also refreshes the industry and profession lists for
                    // the region being tried.
                    Region = (region["name"]).ToString();
                    JObject info = GEB7ServiceManager.SlnService.CurrentSln.RegionConfig;
                    if (info == null)   continue;
                    foreach (JToken Jobj in info["info"])
                    {
                        string TemplateConfig = (Jobj["region"]["file"]).ToSafeString();
                        TemplateConfig = Path.Combine(TempFolder, TemplateConfig);
                        if (File.Exists(TemplateConfig))
                        {
                            XmlDocument TemplateXml = new XmlDocument();
                            TemplateXml.Load(TemplateConfig);
                            string XPath = (Jobj["region"]["path"]).ToSafeString();
                            // The XPath must select an attribute, since the node is cast to
                            // XmlAttribute before its value is read.
                            if (TemplateXml.SelectSingleNode(XPath) != null && (TemplateXml.SelectSingleNode(XPath) as XmlAttribute).Value.Contains("福建"))
                            {
                                find = true;
                                GEB7ServiceManager.SlnService.CurrentSln.Region = Region;
                                // Industry is set before profession because setting Industry
                                // reruns InitProfessions, which picks a default profession; the
                                // tender's own profession then overwrites it.
                                bool flag1 = SetPropertyOfDALMELIO(TempFolder, Jobj, "industry", "Industry");
                                bool flag2 = SetPropertyOfDALMELIO(TempFolder, Jobj, "prof", "Profession");
                                bool flag3 = true;
                                if (Jobj["industry2"] != null)
                                {
                                    flag3 = SetPropertyOfDALMELIO(TempFolder, Jobj, "industry2", "Industry2");
                                }
                                string TemplatePath = GEB7ServiceManager.SlnService.CurrentSln.GetSlnTemplatePath();
                                // Success needs all three values set and the solution template
                                // folder for them to exist. Otherwise the next config entry of the
                                // same region is tried.
                                if (flag1 && flag2 && flag3 && Directory.Exists(TemplatePath))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Any exception during the search is swallowed and reported only as false, so the
            // caller cannot tell a thrown error from a failed match.
            return flag;
        }

        /// <summary>
        /// Copies one value from the extracted tender into the named property of both this model
        /// and the current solution. The source file and XPath come from the config entry under
        /// propertyOfGEB7Name. It returns false when the file, node or value cannot be used.
        /// </summary>
        public bool SetPropertyOfDALMELIO(string TempFolder, JToken configInfo, string propertyOfGEB7Name, string propertyName)
        {
            // Both targets are cleared first, so a failed lookup leaves the property empty rather
            // than holding the previous choice.
            SetModelValue(propertyName, string.Empty, this);
            SetModelValue(propertyName, string.Empty, GEB7ServiceManager.SlnService.CurrentSln);
            bool flag = false;
            try
            {
                string TemplateFile = (configInfo[propertyOfGEB7Name]["file"]).ToSafeString();
                TemplateFile = Path.Combine(TempFolder, TemplateFile);
                if (File.Exists(TemplateFile))
                {
                    XmlDocument DataXml = new XmlDocument();
                    DataXml = new XmlDocument();
                    DataXml.Load(TemplateFile);
                    string XPath = (configInfo[propertyOfGEB7Name]["path"]).ToSafeString();
                    if (DataXml.SelectSingleNode(XPath) != null)
                    {
                        // The XPath is expected to select an attribute; its value is what gets
                        // stored.
                        XmlAttribute propertyAttr = DataXml.SelectSingleNode(XPath) as XmlAttribute;

                        if (configInfo[propertyOfGEB7Name]["value"] != null)
                        {
                            // With a "value" template, each "@value" in it is replaced by the
                            // attribute text and the result is evaluated. For example, template
                            // "@value" with attribute "X" evaluates the text "X".
                            var PropertyValue = CalculatorHelper.Evaluate((configInfo[propertyOfGEB7Name]["value"]).ToSafeString().Replace("@value", propertyAttr.Value));
                            SetModelValue(propertyName, PropertyValue, this);
                            SetModelValue(propertyName, PropertyValue, GEB7ServiceManager.SlnService.CurrentSln);
                            flag = true;
                        }
                        else
                        {
                            SetModelValue(propertyName, propertyAttr.Value, this);
                            SetModelValue(propertyName, propertyAttr.Value, GEB7ServiceManager.SlnService.CurrentSln);
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Sets a public property by name using reflection. The string is converted to the
        /// property's type, so "true" becomes a bool for a bool property. A missing property or a
        /// failed conversion returns false.
        /// </summary>
        public bool SetModelValue(string FieldName, string Value, object obj)
        {
            try
            {
                Type objtype = obj.GetType();
                object val = Convert.ChangeType(Value, objtype.GetProperty(FieldName).PropertyType);
                // Setting this model's Industry or Profession this way runs their setters,
                // including the profession reload.
                objtype.GetProperty(FieldName).SetValue(obj, val, null);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the "1"-suffixed validation and display attributes of an item's column-name node
        /// onto the generated row under the unsuffixed names; DType is copied unchanged. Any
        /// exception, such as a missing column-name node, leaves the row as it is.
        /// </summary>
        public static void InitExtraAttribute(XmlNode nodeItem, XmlElement newXmlElement)
        {
            try
            {
                XmlNode lNameNode = nodeItem.SelectSingleNode("列名称");
                if (lNameNode.Attributes["ErrorMsg1"] != null)
                {
                    newXmlElement.SetAttribute("ErrorMsg", lNameNode.GetValue("ErrorMsg1"));
                }
                if (lNameNode.Attributes["Pattern1"] != null)
                {
                    newXmlElement.SetAttribute("Pattern", lNameNode.GetValue("Pattern1"));
                }
                if (lNameNode.Attributes["Editable1"] != null)
                {
                    newXmlElement.SetAttribute("Editable", lNameNode.GetValue("Editable1"));
                }
                if (lNameNode.Attributes["Expr1"] != null)
                {
                    newXmlElement.SetAttribute("Expr", lNameNode.GetValue("Expr1"));
                }
                if (lNameNode.Attributes["FormatRMB1"] != null)
                {
                    newXmlElement.SetAttribute("FormatRMB", lNameNode.GetValue("FormatRMB1"));
                }
                if (lNameNode.Attributes["DType"] != null)
                {
                    newXmlElement.SetAttribute("DType", lNameNode.GetValue("DType"));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks that an answer archive belongs to the open project: same profession, equal
        /// consistency fields, numbering and required files. It records the answer numbering on the
        /// project's answer-update node. Errormess receives the reason, and the temp folder is
        /// removed on exit.
        /// </summary>
        private bool CheckAnswerFile(string AnswerFile, ref string Errormess)
        {
            string TempFolder = GetTempFolder("ZBTempFile");
            bool isSuccess = true;
            try
            {
                if (File.Exists(AnswerFile))
                {
                    ZipHelper.UnZipFile(AnswerFile, TempFolder);
                    XmlDocument xmlDoc = new XmlDocument();
                    string datafilepath = Path.Combine(TempFolder, "GEFile", "Data.xml");
                    xmlDoc.Load(datafilepath);
                    // Assigning Profession here also pushes the project's profession to the
                    // solution and workbench before the comparison.
                    string srcProfession = xmlDoc.SelectSingleNode("DALMELIO/设置").GetValue("专业");
                    Profession = new DataModel("设置").GetValueAsString("专业");
                    //如果专业一致才允许答疑文件更新
                    if (!Profession.Equals(srcProfession))
                    {
                        isSuccess = false;
                        Errormess = "答疑文件专业与当前工程专业不同!";
                        return false;
                    }
                    DataModel CurrentdataModel = new DataModel();

                    // Each Item names a path and field in the current project and a path and field
                    // in the answer file; the two values must be equal. The first difference fails
                    // the check, and the message names the old field.
                    XmlNode node = CurrentdataModel.Node.SelectSingleNode("更新答疑/检查数据一致性");
                    if (node != null)
                    {
                        string NewFieldValue;
                        string NewField;
                        string OldField;
                        foreach (XmlNode item in node.SelectNodes("Item"))
                        {
                            OldField = item.GetValue("OldField");
                            NewField = item.GetValue("NewField");
                            string OldFieldValue = CurrentdataModel.Node.SelectSingleNode(item.GetValue("OldDataPath")).GetValue(OldField);
                            NewFieldValue = xmlDoc.SelectSingleNode("DALMELIO").SelectSingleNode(item.GetValue("NewDataPath")).GetValue(NewField);
                            if (!OldFieldValue.Equals(NewFieldValue))
                            {
                                isSuccess = false;
                                Errormess = "答疑文件" + OldField + "与当前工程" + OldField + "不同!";
                                return false;
                            }
                        }
                    }
                    // Numbering is managed only when the project's answer-update node has
                    // CurrentDataAnswerNo. Without it, the else branch initialises all three
                    // attributes from the answer list.
                    XmlNode oldAnswerNoNode = CurrentdataModel.Node.SelectSingleNode("更新答疑");
                    XmlNode answerListNode = xmlDoc.SelectSingleNode("DALMELIO/编制答疑/答疑列表");
                    int answerNo = -1;
                    DataModel anserModel = new DataModel("更新答疑");
                    if (oldAnswerNoNode.Attributes["CurrentDataAnswerNo"] != null)
                    {
                        int CurrentDataAnswerNo = oldAnswerNoNode.Attributes["CurrentDataAnswerNo"].Value.ToSafeInt();
                        //如果启用序号管理，才进行答疑序号检测
                        if (CurrentDataAnswerNo > 0 && answerListNode.LastChild != null && !string.IsNullOrEmpty(answerListNode.LastChild.GetValue("No")))
                        {
                            answerNo = answerListNode.LastChild.GetValue("No").ToSafeInt();
                            // A number at or above the current one becomes both the maximum and
                            // the current number, and the answer is marked new. For example,
                            // current 2 and incoming 3 set both to 3 with IsNew True; incoming 1
                            // sets only CurrentCheckAnswerNo to 1 with IsNew False.
                            if (answerNo >= CurrentDataAnswerNo)
                            {
                                CurrentDataAnswerNo = answerNo;
                                (anserModel.Node as XmlElement).SetAttribute("DataAnswerMaxNo", answerNo.ToSafeString());
                                (anserModel.Node as XmlElement).SetAttribute("CurrentDataAnswerNo", CurrentDataAnswerNo.ToSafeString());
                                (anserModel.Node as XmlElement).SetAttribute("IsNew", Boolean.TrueString);

                            }
                            else
                            {
                                (anserModel.Node as XmlElement).SetAttribute("CurrentCheckAnswerNo", answerNo.ToSafeString());
                                (anserModel.Node as XmlElement).SetAttribute("IsNew", Boolean.FalseString);
                            }
                            //检验相应数量的答疑文件是否存在
                            string answerfiledir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir,"招标书","答疑文件");
                            bool checkresult = false;
                            if (Directory.Exists(answerfiledir))
                            {
                                // For every number j from 1 to DataAnswerMaxNo, a file in the
                                // answer folder must be named with the answer prefix plus j. The
                                // scan stops at the first gap.
                                for (int i = int.Parse((anserModel.Node as XmlElement).GetAttribute("DataAnswerMaxNo")), j = 1; j <= i; j++)
                                {
                                    checkresult = false;
                                    foreach (var item in Directory.GetFiles(answerfiledir))
                                    {
                                        int fileNo;
                                        // The incoming answer counts as present. With maximum 3,
                                        // incoming 3 and files for 1 and 2, every j is found;
                                        // without the file for 2, the scan stops at j = 2.
                                        if ((int.TryParse(Path.GetFileNameWithoutExtension(item).Replace("答疑文件", "").Trim(), out fileNo) && fileNo.Equals(j)) || j.Equals(answerNo))
                                        {
                                            checkresult = true;
                                            break;
                                        }
                                    }
                                    if (!checkresult)
                                        break;
                                }
                            }
                            // A gap, or a missing answer folder, only shows a warning; the check
                            // still continues and can succeed.
                            if (!checkresult)
                                MessageInfo.ShowWarningInfo("有答疑文件未更新！");
                        }
                    }
                    else
                    {
                        // When the answer list is missing or empty, answerNo stays -1 and -1 is
                        // stored in all three attributes.
                        if (answerListNode != null && answerListNode.LastChild != null)
                        {
                            answerNo = answerListNode.LastChild.GetValue("No").ToSafeInt();
                        }
                        // An incoming number above 1 on a project without managed numbering means
                        // earlier answers were never applied, so the user is warned.
                        if (answerNo > 1)
                        {
                            MessageInfo.ShowWarningInfo("有答疑文件未更新！");
                        }
                        (anserModel.Node as XmlElement).SetAttribute("CurrentDataAnswerNo", answerNo.ToSafeString());
                        (anserModel.Node as XmlElement).SetAttribute("DataAnswerMaxNo", answerNo.ToSafeString());
                        (anserModel.Node as XmlElement).SetAttribute("IsNew", Boolean.TrueString);
                    }
                    // Both files are expected at the root of the extracted answer archive.
                    datafilepath = TempFolder + "CAInfo.xml";
                    if (!File.Exists(datafilepath))
                    {
                        Errormess = "CAInfo.xml";
                        return false;
                    }
                    datafilepath = TempFolder + "GEFile.zip";
                    if (!File.Exists(datafilepath))
                    {
                        Errormess = "GEFile.zip";
                        return false;
                    }
                    DataModel anserFileInfo = new DataModel("更新答疑");
                    if (anserFileInfo != null && anserFileInfo.Node != null)
                    {
                        // Only File entries that have an Enabled attribute are checked. An enabled
                        // entry whose named file is missing under GEFile fails with that file
                        // name.
                        foreach (XmlNode fileNode in anserFileInfo.Node.SelectNodes("File"))
                        {
                            string File = fileNode.GetValue("Value");
                            if (fileNode.Attributes["Enabled"] != null)
                            {
                                if (fileNode.GetValueAsBoolean("Enabled") && !System.IO.File.Exists(Path.Combine(TempFolder, "GEFile", File)))
                                {
                                    Errormess = File;
                                    isSuccess = false;
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            finally
            {
                // The wrapping text is added only to the profession and field mismatch failures
                // and to the missing enabled file, the paths that set isSuccess to false.
                if (!isSuccess)
                {
                    Errormess = "答疑文件检验失败：" + Errormess + "请重新选择正确的答疑文件！";
                }
                if (Directory.Exists(TempFolder))
                {
                    Directory.Delete(TempFolder, true);
                }
            }
        }

        /// <summary>
        /// Applies an answer file to the open bid. After the check, the bidder's own data is
        /// snapshotted, the tender data is reloaded from the answer file, the bidder's data and
        /// name are restored, and the technical-bid tree is rebuilt from the updated tender.
        /// </summary>
        public bool UpdateAnswerFile(string answerFile)
        {
            string Errormess = "";
            if (!CheckAnswerFile(answerFile, ref Errormess))
            {
                MessageInfo.ShowFailInfo(Errormess);
                return false;
            }

            // The bidder-info and bid-list nodes are cloned before the reload, so their contents
            // can be put back after the tender data is replaced.
            DataModel dataOld = new DataModel();
            XmlNode nodeBasicOld = null;
            XmlNode nodeTBListOld = null;
            if (dataOld.Node.SelectSingleNode("投标基本信息/投标人基本信息") != null)
            {
                nodeBasicOld = dataOld.Node.SelectSingleNode("投标基本信息/投标人基本信息").Clone();
            }
            if (dataOld.Node.SelectSingleNode("清单/投标/投标清单") != null)
            {
                nodeTBListOld = dataOld.Node.SelectSingleNode("清单/投标/投标清单").Clone();
            }

            string projectfile = GEB7ServiceManager.SlnService.CurrentSln.FullName;
            // Order matters: the solution is closed and all documents closed, data saved, the
            // answer file reloaded, and then the solution saved.
            GEB7ServiceManager.SlnService.OnSlnClosed(null, null);
            DocumentHelper.CloseAllFile();
            GEB7ServiceManager.SlnService.CurrentSln.SaveData();
            GEB7ServiceManager.SlnService.CurrentSln.ReLoadAnswerFile(projectfile, this.SrcProject);
            GEB7ServiceManager.SlnService.SaveSln();

            DataModel dataNew = new DataModel("示范文本/投标/商务标");
            // Nothing is restored when no tenderer name was set on this model or the
            // commercial-bid node is absent.
            if (_tendererName != null && dataNew.Node != null)
            {
                dataNew.SetValue("投标人名称", _tendererName);
                setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.FalseString);
            }
            dataNew = new DataModel("投标基本信息/投标人基本信息");
            if (dataNew.Node != null && nodeBasicOld != null)
            {
                // Only the children are restored; attributes on the reloaded node stay as the
                // answer file set them.
                dataNew.Node.InnerXml = nodeBasicOld.InnerXml;
            }
            dataNew = new DataModel("清单/投标/投标清单");
            if (dataNew.Node != null)
            {
                string FilePath = dataNew.GetValueAsString("FilePath");
                string tbqd = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath);
                // An existing generated bid-list file is deleted and the list marked as neither
                // validated nor imported. The old list contents are then copied back.
                if (File.Exists(tbqd))
                {
                    File.Delete(tbqd);
                    dataNew.SetValue("Validated", false);
                    dataNew.SetValue("是否导入", false);
                }
                if (nodeTBListOld != null)
                {
                    dataNew.Node.InnerXml = nodeTBListOld.InnerXml;
                }
            }
            // dataNew now holds the bid-list node, so this block writes the tenderer name there.
            // The union flag is again set to false on the commercial bid.
            if (_tendererName != null && dataNew.Node != null)
            {
                dataNew.SetValue("投标人名称", _tendererName);
                setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.FalseString);
            }
            // Rebuilds the technical-bid tree from the updated tender: new evaluation factors are
            // added and ones no longer in the tender are removed.
            IntiTreeView(this._srcProject, true);
            return true;
        }

        /// <summary>
        /// 根据当前招标文件获取投标人基本信息
        /// </summary>
        /// <param name="ZBFilePath"></param>
        /// <param name="UseUniteTB"></param>
        /// <param name="CAissuer"></param>
        /// <param name="CAkeyUsage"></param>
        private void GetTBInfoByZBFile(string ZBFilePath, ref bool UseUniteTB, ref string CAissuer, ref string CAkeyUsage)
        {
            // Uses the "ZBTemp" folder, not "ZBTempFile", so this read does not wipe an extraction
            // the other readers left. The folder is deleted in the finally block.
            string TempFolder = GetTempFolder("ZBTemp");
            try
            {
                if (File.Exists(ZBFilePath))
                {
                    ZipHelper.UnZipFile(ZBFilePath, TempFolder);
                    string datafilepath = TempFolder + Path.Combine("GEFile", "Data.xml");
                    if (File.Exists(datafilepath))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(datafilepath);
                        // Also stores the multi-section flag on the workbench, where the
                        // SrcProject setter reads it right after this call.
                        GEB7ServiceManager.WorkBenchService.IsMul_Section = xmlDoc.SelectSingleNode("DALMELIO").GetValue("设置/是否多标段").ToSafeBoolean();
                        XmlNode node_bFJointventure = xmlDoc.SelectSingleNode("DALMELIO/评标办法/设置/基本信息/是否接受联合体");
                        // For a single-section tender, union bidding is allowed when the
                        // evaluation-method value is "接受" or "是". The same value sets both the ref
                        // flag and CanUseUniteTB.
                        if (node_bFJointventure != null && !GEB7ServiceManager.WorkBenchService.IsMul_Section)
                        {
                            UseUniteTB = ((XmlElement)node_bFJointventure).GetAttribute("Value") == "接受" || ((XmlElement)node_bFJointventure).GetAttribute("Value") == "是";
                            this.CanUseUniteTB = UseUniteTB;
                        }
                        else
                        {
                            //多标包的且不分包的招时，读取基本信息里的是否接受联合体
                            var path = "DALMELIO/基本信息/项目情况/是否接受联合体";
                            // Without that node, or for a multi-section tender, the
                            // project-information node decides with the same two accepted values.
                            // If neither node exists, both flags keep their previous values.
                            XmlNode node_mulFJointventure = xmlDoc.SelectSingleNode(path);
                            if (node_mulFJointventure != null)
                            {
                                CanUseUniteTB = ((XmlElement)node_mulFJointventure).GetAttribute("Value") == "接受" || ((XmlElement)node_mulFJointventure).GetAttribute("Value") == "是";//签署后，此列变"Value1"=="接受"
                                UseUniteTB = CanUseUniteTB;
                            }
                        }

                        // The CA issuer and key-usage values are read only when their nodes exist.
                        // Otherwise the caller's initial empty strings are returned.
                        node_bFJointventure = xmlDoc.SelectSingleNode("DALMELIO/标书生成/接口信息/CA颁发者");
                        if (node_bFJointventure != null)
                        {
                            CAissuer = ((XmlElement)node_bFJointventure).GetAttribute("Value");
                        }

                        node_bFJointventure = xmlDoc.SelectSingleNode("DALMELIO/标书生成/接口信息/CA签名密钥类型");
                        if (node_bFJointventure != null)
                        {
                            CAkeyUsage = ((XmlElement)node_bFJointventure).GetAttribute("Value");
                        }
                    }
                }
            }
            finally { if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true); }
        }
        #endregion

        //已载入的招标文件，如果是新建投标文件，必须载入正确的招标文件
        //如果是打开标书文件，已载入的招标书文件内容为空
        public string SrcProject
        {
            get { return _srcProject; }
            set
            {
                // For a bid solution, assigning a tender path immediately reads its union
                // permission and CA settings. Any assignment, including "" or a missing file, runs
                // the read and sets the CA fields afterwards.
                SetProperty(ref _srcProject, value);
                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                {
                    string srcCA = "";
                    string srcUsage = "";
                    bool srcUniteTB = false;
                    GetTBInfoByZBFile(value, ref srcUniteTB, ref srcCA, ref srcUsage);
                    // For a multi-section tender the union flags are left to the section or group
                    // dialog handlers, which know the chosen section.
                    if (!GEB7ServiceManager.WorkBenchService.IsMul_Section)
                    {
                        this.CanUseUniteTB = srcUniteTB;
                        this.UniteTB = srcUniteTB;
                    }
                    // These fields feed CAName, so it reflects the last tender assigned.
                    CAissuer = srcCA;
                    CAkeyUsage = srcUsage;
                }
            }
        }

        /// <summary>
        /// 是否采用联合投标
        /// </summary>
        public bool UniteTB
        {
            get { return _uniteTB; }
            set
            {
                SetProperty(ref _uniteTB, value);
            }
        }

        public bool CanUseUniteTB
        {
            get { return _canUseUniteTB; }
            set
            {
                SetProperty(ref _canUseUniteTB, value);
            }
        }


        /// <summary>
        /// 投标人名称
        /// </summary>
        public string TendererName
        {
            get { return _tendererName; }
            set
            {
                SetProperty(ref _tendererName, value);
            }
        }

        /// <summary>
        /// CA名
        /// </summary>
        public string CAName
        {
            // Computed on each read from the CA fields that the SrcProject setter fills.
            get { return SecurityHelper.GetCAName(CAissuer, CAkeyUsage); }
        }


        /// <summary>
        /// Saves a new solution chosen through a file dialog. For a bid, the tender and tenderer
        /// name are checked first; after saving, the bid data is seeded from the tender and the
        /// solution is saved again on the dispatcher.
        /// </summary>
        private void SaveHandler(object sender)
        {
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
            {
                if (_srcProject == null || _srcProject == "")
                {
                    MessageInfo.ShowWarningInfo("请选择招标文件！");
                    return;
                }
                if (_tendererName == null || _tendererName == "")
                {
                    MessageInfo.ShowWarningInfo("请插入企业锁读取投标锁信息！");
                    return;
                }
                string Errormess = "";
                // Running the check also updates the IsUseBIM field, which is written to the BIM
                // node after the solution is initialised.
                if (!SolutionModel.CheckZBFile(_srcProject, ref Errormess, ref IsUseBIM))
                {
                    MessageInfo.ShowFailInfo(Errormess);
                    return;
                }
            }


            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string IsGPB = GEB7ServiceManager.OptionsService.options.IsGovernmentProcurement;
            string GEBKeyName = string.Empty;
            // The dialog filter follows the same two settings as the registry choice in
            // InitRegions: the procurement option and the solution type.
            if ("是".Equals(IsGPB))
            {
                GEBKeyName = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? "GPB7工程|*.GPT7" : "GPB7工程|*.GPZ7";
            }
            else
            {
                GEBKeyName = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? "GEB7工程|*.GTB7" : "GEB7工程|*.GZB7";
            }
            saveFileDialog.Filter = GEBKeyName;
            saveFileDialog.FileName = ProjectName;
            saveFileDialog.ValidateNames = true;

            if (saveFileDialog.ShowDialog() == true)
            {
                GEB7ServiceManager.SlnService.SaveSln();
                // Any existing file at the chosen path is removed before InitSln writes there. A
                // delete that throws, for example on a locked or read-only file, cancels the save
                // with a message.
                while (File.Exists(saveFileDialog.FileName))
                {
                    try
                    {
                        File.Delete(saveFileDialog.FileName);
                    }
                    catch
                    {
                        MessageInfo.ShowFailInfo("无法覆盖已存在的文件，请检查文件是否被占用或只读！");
                        return;
                    }
                }

                if (GEB7ServiceManager.SlnService.CurrentSln != null)
                {
                    GEB7ServiceManager.SlnService.OnSlnClosed(null, null);
                }

                // The solution is initialised at the chosen path from the current template and,
                // for a bid, the tender path; a tender solution has an empty SrcProject.
                GEB7ServiceManager.SlnService.CurrentSln.InitSln(saveFileDialog.FileName, this.SrcProject);

                if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                {
                    GEB7ServiceManager.SlnService.IsAnswerFile = false;
                }
                else if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                {
                    try
                    {
                        // The tenderer name is written to every bid-info, bidder-info,
                        // opening-summary and commercial-bid node that exists. setNodeValueByPath
                        // ignores nodes that cannot be written.
                        setNodeValueByPath("Visible", "BIM文件", IsUseBIM);
                        if (string.IsNullOrEmpty(_tendererName))
                        {
                            GEB7Logger.Error("注意：投标人名称丢失！");
                        }
                        else
                        {
                            setNodeValueByPath("投标人名称", "投标基本信息", _tendererName);
                            setNodeValueByPath("投标人名称", "投标基本信息/投标人基本信息", _tendererName);
                            setNodeValueByPath("投标人名称", "投标基本信息/开标一览表信息", _tendererName);
                            setNodeValueByPath("投标人名称", "示范文本/投标/商务标", _tendererName);
                            setNodeValueByPath("投标人名称", "投标基本信息/投标人基本信息", _tendererName);
                        }
                        // The union flag is true only when the tender allows it and the bidder
                        // chose it. For example, CanUseUniteTB true with UniteTB false writes
                        // False to both nodes.
                        if (CanUseUniteTB && UniteTB)
                        {
                            setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.TrueString);
                            setNodeValueByPath("是否接受联合体投标", "示范文本/投标/投标文件", Boolean.TrueString);
                        }
                        else
                        {
                            setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.FalseString);
                            setNodeValueByPath("是否接受联合体投标", "示范文本/投标/投标文件", Boolean.FalseString);
                        }


                        //设置投标文件格式的数据
                        IntiTreeView(this._srcProject);
                        GEB7ServiceManager.SlnService.OnSyncDataXml(null, null);
                    }
                    catch (Exception e)
                    {
                        GEB7Logger.Error("SaveHandler :", e);
                        MessageInfo.ShowFailInfo("数据同步异常:" + e.Message);
                        return;
                    }

                }
                // The final save and window title update are queued on the UI dispatcher, so they
                // run after the current handler returns. A failure during bid setup returns before
                // this, so nothing is queued.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GEB7ServiceManager.SlnService.SaveSln();
                    GEB7ServiceManager.WorkBenchService.Title = GEB7ServiceManager.SlnService.CurrentSln.FullName;
                }));
            }
        }


        /// <summary>
        /// 改变配置文件里的节点值
        /// </summary>
        /// <param name="NodeName"></param>
        /// <param name="NodePath"></param>
        /// <param name="Value"></param>
        private static void setNodeValueByPath(string NodeName, string NodePath, object Value)
        {
            // Writes one value on the data node at NodePath through DataModel.SetValue. Any
            // exception is swallowed, so a missing node or value is silently skipped.
            try
            {
                DataModel data = new DataModel(NodePath);
                if (data != null)
                    data.SetValue(NodeName, Value);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 多标段的文件有些属性需要特殊处理
        /// 编号、名称、途径
        /// 加载新建标段时弹出标段选择窗口
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        #region MulSelection Methed
        private bool? GetbidInfos(Window owner)
        {
            SelectTender st = new SelectTender(list_SelectionInfo)
                {
                    Owner = owner
                };
            // Removing before adding keeps exactly one subscription of the handler on the dialog.
            st.OnSaved -= new EventHandler(this.St_OnSaved);
            st.OnSaved += new EventHandler(this.St_OnSaved);
            return st.ShowDialog();
        }

        private bool? GetbidGroupInfos(Window owner)
        {
            SelectTenderGroup stg = new SelectTenderGroup(list_SelectionInfo)
            {
                Owner = owner
            };
            stg.OnSaved -= new EventHandler(this.St_OnSavedGroup);
            stg.OnSaved += new EventHandler(this.St_OnSavedGroup);
            return stg.ShowDialog();
        }
        private bool? GetbidParaInfos(Window owner)
        {
            SelectTenderPara stg = new SelectTenderPara(list_SelectionInfo)
            {
                Owner = owner
            };
            stg.OnSaved -= new EventHandler(this.St_OnSavedPara);
            stg.OnSaved += new EventHandler(this.St_OnSavedPara);
            return stg.ShowDialog();
        }

        //选择标段后触发前操作
        private void St_OnSaved(object sender, EventArgs e)
        {
            // The chosen item's GUID becomes the workbench's current section; IntUnitedData then
            // reads that section's union permission from the tender.
            SelectTender st = sender as SelectTender;
            GEB7ServiceManager.WorkBenchService.Section_GUID = st.curSelectedInfo.Guid;
            IntUnitedData(this.SrcProject);
        }

        //选择标段后触发前操作
        private void St_OnSavedGroup(object sender, EventArgs e)
        {
            SelectTenderGroup stg = sender as SelectTenderGroup;
            GEB7ServiceManager.WorkBenchService.Section_GUID = stg.curSelectedInfo.Guid;
            IntUnitedData(this.SrcProject);
            // The group's own union flag is applied after IntUnitedData, so it replaces whatever
            // that read set.
            CanUseUniteTB = stg.curSelectedInfo.IsUnion == "是";
        }
        //选择标段后触发前操作
        private void St_OnSavedPara(object sender, EventArgs e)
        {
            SelectTenderPara stg = sender as SelectTenderPara;
            GEB7ServiceManager.WorkBenchService.Section_GUID = stg.curSelectedInfo.Guid;
            IntUnitedData(this.SrcProject);
            CanUseUniteTB = stg.curSelectedInfo.IsUnion == "是";
        }
        /// <summary>
        /// Sets CanUseUniteTB for the chosen section of a multi-section tender from the first
        /// source that exists. The sources, in order, are the section's own evaluation method, any
        /// evaluation method, project information, and the package item with the section's GUID.
        /// Nothing changes for a single-section tender or when no source exists.
        /// </summary>
        private void IntUnitedData(string ZBFilePath)
        {
            string TempFolder = GetTempFolder("ZBTemp");
            try
            {
                if (File.Exists(ZBFilePath))
                {
                    ZipHelper.UnZipFile(ZBFilePath, TempFolder);
                    string datafilepath = TempFolder + Path.Combine("GEFile", "Data.xml");
                    if (File.Exists(datafilepath))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(datafilepath);
                        GEB7ServiceManager.WorkBenchService.IsMul_Section = xmlDoc.SelectSingleNode("DALMELIO").GetValue("设置/是否多标段").ToSafeBoolean();

                        if (GEB7ServiceManager.WorkBenchService.IsMul_Section)
                        {
                            // The placeholder character in the path template is replaced by the
                            // section GUID. For example, GUID "g1" gives
                            // "DALMELIO/评标办法[@GUID='g1']/…".
                            var path = "DALMELIO/评标办法[@GUID='縣']/设置/基本信息/是否接受联合体".Replace("縣", GEB7ServiceManager.WorkBenchService.Section_GUID);
                            XmlNode node_bFJointventure = xmlDoc.SelectSingleNode(path);
                            if (node_bFJointventure != null)
                            {
                                // Here only "接受" allows union bidding. The later sources also
                                // accept "是", and the package item also accepts "允许".
                                CanUseUniteTB = ((XmlElement)node_bFJointventure).GetAttribute("Value") == "接受";
                                return;
                            }
                            //多标包的且不分包的招时，读取基本信息里的是否接受联合体
                            path = "DALMELIO/评标办法/设置/基本信息/是否接受联合体";
                            node_bFJointventure = xmlDoc.SelectSingleNode(path);
                            if (node_bFJointventure != null)
                            {
                                CanUseUniteTB = ((XmlElement)node_bFJointventure).GetAttribute("Value") == "接受" || ((XmlElement)node_bFJointventure).GetAttribute("Value") == "是";//签署后，此列变"Value1"=="接受"
                                return;
                            }
                            path = "DALMELIO/基本信息/项目情况/是否接受联合体";
                            node_bFJointventure = xmlDoc.SelectSingleNode(path);
                            if (node_bFJointventure != null)
                            {
                                CanUseUniteTB = ((XmlElement)node_bFJointventure).GetAttribute("Value") == "接受" || ((XmlElement)node_bFJointventure).GetAttribute("Value") == "是";//签署后，此列变"Value1"=="接受"
                                return;
                            }

                            path = "DALMELIO/基本信息/标包信息/标包信息/Item[@GUID='縣']/是否接受联合体".Replace("縣", GEB7ServiceManager.WorkBenchService.Section_GUID);
                            node_bFJointventure = xmlDoc.SelectSingleNode(path);
                            if (node_bFJointventure != null)
                            {
                                CanUseUniteTB = ((XmlElement)node_bFJointventure).GetAttribute("Value") == "接受" || ((XmlElement)node_bFJointventure).GetAttribute("Value") == "是" || ((XmlElement)node_bFJointventure).GetAttribute("Value") == "允许";
                                return;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (Directory.Exists(TempFolder))
                    Directory.Delete(TempFolder, true);
            }
        }
        #endregion



        /// <summary>
        /// A node is visible only when it has an IsVisible attribute. When IsVisible_Expr is
        /// present, its first braced token is an XPath relative to the node and its second is the
        /// expected Value; otherwise IsVisible itself is parsed as a boolean.
        /// </summary>
        private static bool calNodeVisible(XmlNode node, XmlNode root)
        {
            bool IsVisible = false;
            if (node.Attributes["IsVisible"] != null)
            {
                if (node.Attributes["IsVisible_Expr"] != null)
                {
                    List<string> paths = GetPath(((XmlElement)node).GetAttribute("IsVisible_Expr"));

                    // For example, expr "{a/b}=={x}" is visible only when the node's a/b child has
                    // Value "x".
                    IsVisible = (node.SelectSingleNode(paths[0]).Attributes["Value"].Value.Equals(paths[1]));
                }
                else
                    IsVisible = ((XmlElement)node).GetAttribute("IsVisible").ToBoolean();
            }
            return IsVisible;
        }
        /// <summary>
        /// Extracts each {…} token, with nested braces excluded, and strips braces, "$" and
        /// surrounding spaces. For example, "{ $a/b } == {x}" yields ["a/b", "x"].
        /// </summary>
        private static List<string> GetPath(string expr)
        {
            List<string> paths = new List<string>();
            //规则所支持的变量，
            Regex reg = new Regex(@"\{([^\{^\}]*)\}");
            foreach (Match item in reg.Matches(expr))
            {
                paths.Add(item.Value.Replace("{", "").Replace("}", "").Replace("$", "").Trim());
            }

            return paths;
        }
        /// <summary>
        /// Depth-first search for the first visible node of the bid-format type, checked by Type or
        /// WordType. With a GUID, only a node whose GUID matches is returned; with an empty GUID,
        /// the first visible one is returned.
        /// </summary>
        private static XmlNode getTenderNode(XmlNode node, string GUID = "", XmlNode root = null)
        {
            XmlNode Result = null;//说明如果是标准文本则返回第一个找到的标准文本的节点，否则返回特定GUID下的标准文本
            try
            {
                if (node.Attributes["Type"] != null && ((XmlElement)node).GetAttribute("Type").Equals("投标文件格式") || (node.Attributes["WordType"] != null && ((XmlElement)node).GetAttribute("WordType").Equals("投标文件格式")))
                {
                    if (calNodeVisible(node, root))
                    {

                        // A visible bid-format node with the wrong GUID is not returned, but its
                        // children are still searched below.
                        if (!string.IsNullOrEmpty(GUID) && node.Attributes["GUID"] != null && ((XmlElement)node).GetAttribute("GUID").Equals(GUID))
                        {
                            return node;
                        }
                        if (string.IsNullOrEmpty(GUID))
                        {
                            return node;
                        }
                    }
                }
                // Children are searched in document order, and the first hit ends the search. An
                // exception anywhere in the search makes the result null.
                foreach (XmlNode subnode in node.ChildNodes)
                {
                    Result = getTenderNode(subnode, GUID, root);
                    if (Result != null)
                    {
                        break;
                    }
                }
            }
            catch
            {
                Result = null;
            }
            return Result;
        }
        /// <summary>
        /// Extracts the tender again, copies its bid-format visibility onto the bid's four
        /// sample-text sections, and then fills the technical-bid and bid-file trees. For a new bid
        /// they are filled from the data paths; for an answer update, the technical-bid tree is
        /// merged with the evaluation factors of the updated tender.
        /// </summary>
        private static void IntiTreeView(string srcProject, bool isAnswerFile = false)
        {
            string TempFolder = GetTempFolder("ZBTempFile");
            if (File.Exists(srcProject))
            {
                ZipHelper.UnZipFile(srcProject, TempFolder);
            }
            string datafilepath = TempFolder + Path.Combine("GEFile", "Data.xml");
            XmlDocument xmlDoc = new XmlDocument();
            if (File.Exists(datafilepath))
            {
                xmlDoc.Load(datafilepath);
                XmlNode Tenderroot = null;
                // Tenderroot is overwritten on each pass, so the result from the last Nodes
                // element wins, even when it is null.
                foreach (XmlNode Node in xmlDoc.SelectNodes("DALMELIO/示范文本/招标/Nodes"))
                {
                    Tenderroot = getTenderNode(Node, GEB7ServiceManager.WorkBenchService.Section_GUID, xmlDoc.SelectSingleNode("DALMELIO"));
                }
                // Visibility is synced by node name into each bid section that exists. Without a
                // matching tender node, nothing changes.
                if (Tenderroot != null)
                {
                    if(new DataModel("示范文本/投标/商务标/Nodes").Node!=null)
                    ChangeNodeListVisible(new DataModel("示范文本/投标/商务标/Nodes").Node.ChildNodes, Tenderroot.ChildNodes);
                    if(new DataModel("示范文本/投标/资格审查/Nodes").Node!=null)
                    ChangeNodeListVisible(new DataModel("示范文本/投标/资格审查/Nodes").Node.ChildNodes, Tenderroot.ChildNodes);
                    if(new DataModel("示范文本/投标/技术标/Nodes").Node!=null)
                    ChangeNodeListVisible(new DataModel("示范文本/投标/技术标/Nodes").Node.ChildNodes, Tenderroot.ChildNodes);
                    if(new DataModel("示范文本/投标/投标文件/Nodes").Node!=null)
                    ChangeNodeListVisible(new DataModel("示范文本/投标/投标文件/Nodes").Node.ChildNodes, Tenderroot.ChildNodes);
                }


            }
            if (isAnswerFile)
            {
                //根据最新的招标文件（答疑文件修改后的）重建技术标文件列表
                XmlDocument xmlDoc1 = new XmlDocument();
                // The answer branch reads the tender copy inside the project's word folder, which
                // ReLoadAnswerFile has just replaced, not the temp extraction.
                xmlDoc1.Load(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "招标书", "GEFile", "Data.xml"));
                XmlNode datarootnew = xmlDoc1.SelectSingleNode("DALMELIO");
                if (new DataModel("示范文本/投标/技术标/Nodes").Node != null)
                {
                    foreach (XmlNode TBnode in new DataModel("示范文本/投标/技术标/Nodes").Node.ChildNodes)
                    {
                        //标准文本的节点，每个节点的名称
                        string nodeName = TBnode.GetValue("Name");
                        DataModel data = new DataModel(TBnode.GetValue("DataPath"));
                        XmlNode curTBnode = data.Node;
                        string Xpath = TBnode.GetValue("DataPath");
                        if (!string.IsNullOrEmpty(Xpath))
                        {
                            // Adds a Node for each evaluation factor in the updated tender that
                            // the tree node does not yet have. Items whose ItemFilter attribute
                            // names an attribute whose value is "false" (compared
                            // case-insensitively) are skipped.
                            XmlNode srcNodeNew = datarootnew.SelectSingleNode(Xpath);
                            //遍历列表找到该节点
                            //进行对比选出目标的添加值
                            //遍历列表
                            for (int pp = 0; pp < srcNodeNew.SelectNodes("Item").Count; pp++)
                            {
                                XmlElement item = srcNodeNew.SelectNodes("Item")[pp] as XmlElement;
                                if (item.Name == "Extension") continue;
                                if (item.Attributes["ItemFilter"] != null && item.GetValue(item.GetValue("ItemFilter")).ToLower() == Boolean.FalseString.ToLower()) continue;
                                if (item.SelectSingleNode("评审因素") != null)
                                {
                                    string nodeValue = item.SelectSingleNode("评审因素").GetValue("Value");
                                    if (TBnode.SelectSingleNode("Node[@Name='" + nodeValue + "']") == null)
                                    {
                                        // New nodes start visible, importable and not yet
                                        // imported, the same defaults CopyDataToTreeView uses.
                                        XmlElement newNode = new DataModel().GDoc().CreateElement("Node");
                                        newNode.SetAttribute("Name", nodeValue);
                                        newNode.SetAttribute("Value", nodeValue);
                                        newNode.SetAttribute("IsVisible", "true");
                                        newNode.SetAttribute("IsChangedPDF", "false");
                                        newNode.SetAttribute("IsImportWord", "true");
                                        newNode.SetAttribute("IsImported", "false");
                                        TBnode.AppendChild(newNode);
                                    }
                                }
                            }
                        }
                    }
                }
                //选出关联本投标节点
                //根据新的列表重建编制中当前偏差表的数据内容
                if (new DataModel("示范文本/投标/技术标/Nodes").Node != null)
                {
                    foreach (XmlNode TBnode in new DataModel("示范文本/投标/技术标/Nodes").Node.ChildNodes)
                    {
                        string nodeName = TBnode.GetValue("Name");
                        DataModel data = new DataModel(TBnode.GetValue("DataPath"));
                        XmlNode curTBnode = data.Node;
                        string Xpath = TBnode.GetValue("DataPath");
                        if (!string.IsNullOrEmpty(Xpath))
                        {
                            XmlNode srcNodeNew = datarootnew.SelectSingleNode(Xpath);
                            // Removes each child whose name matches no evaluation factor of the
                            // updated tender. The pp-- step re-reads the same index after a
                            // removal, since the following children shift down by one.
                            for (int pp = 0; pp < TBnode.ChildNodes.Count; pp++)
                            {
                                string tmpNodeName = TBnode.ChildNodes[pp].GetValue("Name");
                                var node2 = srcNodeNew.SelectSingleNode("Item/评审因素[@Value='" + tmpNodeName + "']");
                                if (node2 == null)
                                {
                                    TBnode.RemoveChild(TBnode.ChildNodes[pp]);
                                    pp--;
                                }
                            }
                        }
                    }
                }
            }
            else
            {

                // A new bid fills the technical-bid and bid-file trees from the nodes at each
                // entry's DataPath, with names taken from the attribute named in ValuePath.
                // Entries without DataPath are left alone.
                DataModel TBFileFormatModel = new DataModel("示范文本/投标/技术标/Nodes");
                if (TBFileFormatModel != null && TBFileFormatModel.Node != null)
                {
                    //初始化技术标中已存在的目录结构
                    foreach (XmlNode TBnode in new DataModel("示范文本/投标/技术标/Nodes").Node.ChildNodes)
                    {
                        if (TBnode.Attributes["DataPath"] != null)
                        {
                            XmlNode SrcNode = new DataModel(TBnode.GetValue("DataPath")).Node;
                            string defaultValue = TBnode.GetValue("ValuePath");
                            CopyDataToTreeView(TBnode, SrcNode, defaultValue);
                        }
                    }
                }


                //初始化投标文件格式下节点目录结构
                DataModel TBFileFormatModel1 = new DataModel("示范文本/投标/投标文件/Nodes");
                if (TBFileFormatModel1 != null && TBFileFormatModel1.Node != null)
                {
                    foreach (XmlNode TBnode in new DataModel("示范文本/投标/投标文件/Nodes").Node.ChildNodes)
                    {
                        if (TBnode.Attributes["DataPath"] != null)
                        {
                            XmlNode SrcNode = new DataModel(TBnode.GetValue("DataPath")).Node;
                            string defaultValue = TBnode.GetValue("ValuePath");
                            CopyDataToTreeView(TBnode, SrcNode, defaultValue);

                        }
                    }
                    // The data is saved only when the bid-file tree exists; otherwise the filled
                    // technical-bid tree waits for a later save.
                    GEB7ServiceManager.SlnService.CurrentSln.SaveData();
                    GEB7ServiceManager.SlnService.SaveSln();
                }

            }

        }


        /// <summary>
        /// Walks the bidder tree recursively, skipping "Control" elements and their subtrees. Each
        /// node takes IsVisible from a same-named node anywhere in the tender tree.
        /// </summary>
        private static void ChangeNodeListVisible(XmlNodeList bidderList, XmlNodeList tenderList)
        {
            //  递归查找比较是否存在
            foreach (XmlNode node in bidderList)
            {
                if (node.Name != "Control")
                {
                    changeNodeViible(node, tenderList);

                    if (node.HasChildNodes)
                        ChangeNodeListVisible(node.ChildNodes, tenderList);
                }
            }
        }

        /// <summary>
        /// Searches the tender list and its descendants for nodes with the bidder node's Name,
        /// copying the lowercased IsVisible. A match ends only the current level, so a later
        /// same-named node after a deeper match overwrites it; errors on one node are skipped.
        /// </summary>
        private static void changeNodeViible(XmlNode biderNode, XmlNodeList tenderList)
        {
            foreach (XmlNode node in tenderList)
            {
                try
                {
                    if (biderNode.GetValue("Name") == node.GetValue("Name"))
                    {
                        ((XmlElement)biderNode).SetAttribute("IsVisible", node.GetValue("IsVisible").ToLower());
                        return;
                    }
                    else if (node.HasChildNodes)
                    {
                        changeNodeViible(biderNode, node.ChildNodes);
                    }
                }
                catch { }
            }

        }




        /// <summary>
        /// 复制招标文件节点下的内容到投标文件格式对应的节点下
        /// </summary>
        /// <param name="toNode"></param>
        /// <param name="fromNode"></param>
        /// <param name="ValuePath"></param>
        private static void CopyDataToTreeView(XmlNode toNode, XmlNode fromNode, string ValuePath)
        {
            // Appends one Node under toNode for each source entry, named by the attribute that
            // ValuePath names. Entries come from the Item children, or from the Default controls
            // in the Controls extension when there are none.
            XmlElement item;
            if (fromNode.SelectNodes("Item").Count > 0)
            {
                for (int i = 0; i < fromNode.SelectNodes("Item").Count; i++)
                {
                    item = fromNode.SelectNodes("Item")[i] as XmlElement;
                    if (item.Name == "Extension") continue;                    //首先判断是否有ItemFilter属性，没有为true，遵循之前逻辑，有则继续判断
                    // toNode's ItemFilter names an attribute on each entry. For example,
                    // ItemFilter="Use" skips an entry whose Use is "False", compared
                    // case-insensitively.
                    if (toNode.Attributes["ItemFilter"] != null && item.GetValue(toNode.GetValue("ItemFilter")).ToLower() == Boolean.FalseString.ToLower()) continue;

                    XmlElement xmlItem = new DataModel().GDoc().CreateElement("Node");
                    // Line breaks are removed from names taken from Items, so "A\r\nB" becomes
                    // "AB". Names taken from Default controls are used as they are.
                    xmlItem.SetAttribute("Name", item.GetValue(ValuePath).Replace("\r", "").Replace("\n", ""));
                    xmlItem.SetAttribute("Value", item.GetValue(ValuePath).Replace("\r", "").Replace("\n", ""));

                    xmlItem.SetAttribute("IsVisible", "true");
                    xmlItem.SetAttribute("IsChangedPDF", "false");
                    xmlItem.SetAttribute("IsImportWord", "true");
                    xmlItem.SetAttribute("IsImported", "false");
                    xmlItem.SetAttribute("ErrorCount", "1");
                    toNode.AppendChild(xmlItem);
                }
            }
            else
            {
                XmlNodeList Items = fromNode.GetExtensionNode("Controls").SelectSingleNode("Default").ChildNodes;
                for (int i = 0; i < Items.Count; i++)
                {

                    item = Items[i] as XmlElement;
                    //首先判断是否有ItemFilter属性，没有为true，遵循之前逻辑，有则继续判断
                    if (toNode.Attributes["ItemFilter"] != null && item.GetValue(toNode.GetValue("ItemFilter")).ToLower() == Boolean.FalseString.ToLower()) continue;

                    XmlElement xmlItem = new DataModel().GDoc().CreateElement("Node");
                    xmlItem.SetAttribute("Name", item.GetValue(ValuePath));
                    xmlItem.SetAttribute("Value", item.GetValue(ValuePath));
                    xmlItem.SetAttribute("IsVisible", "true");
                    xmlItem.SetAttribute("IsChangedPDF", "false");
                    xmlItem.SetAttribute("IsImportWord", "true");
                    xmlItem.SetAttribute("IsImported", "false");

                    toNode.AppendChild(xmlItem);
                }
            }
        }

        #region 创建工程


        /// <summary>
        /// Folder of the selected profession: region template/industry/profession. It is "" when no
        /// region is set.
        /// </summary>
        public string TemplatePath
        {
            get
            {
                if (string.IsNullOrEmpty(Region))
                {
                    return "";
                }

                return Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(), Industry, Profession);
            }
        }

        public Template Template
        {
            // A new Template is built on each read from the current selections.
            get { return new Template(Region, Industry, Profession, Industry2); }
        }

        /// <summary>
        /// Creates a tender solution at filepath. The tool version must exactly equal
        /// requiredVersion, an existing file there is deleted, and the template's region, industry
        /// and profession are pushed to the services before InitSln.
        /// </summary>
        public static void CreateZB(string @filepath, Template template, string requiredVersion)
        {
            // An empty tool version counts as incompatible, as does any mismatch; the message
            // shows both versions.
            if (string.IsNullOrEmpty(GEB7ServiceManager.WorkBenchService.Version) || GEB7ServiceManager.WorkBenchService.Version != requiredVersion)
                throw new Exception(string.Format("工具版本{0}与模板{1}不兼容", GEB7ServiceManager.WorkBenchService.Version, requiredVersion));
            if (System.IO.File.Exists(@filepath))
                System.IO.File.Delete(@filepath);

            GEB7ServiceManager.WorkBenchService.RegionType = template.Region;
            GEB7ServiceManager.SlnService.CurrentSln.Region = template.Region;
            GEB7ServiceManager.SlnService.CurrentSln.Industry = template.Industry;
            GEB7ServiceManager.SlnService.CurrentSln.Profession = template.Profession;
            GEB7ServiceManager.WorkBenchService.ProfessionType = template.Profession;
            GEB7ServiceManager.SlnService.CurrentSln.InitSln(@filepath, null);
            GEB7ServiceManager.SlnService.IsAnswerFile = false;
            // The creating tool version is recorded, and the solution saved and titled, on the
            // dispatcher after this method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                new DataModel("设置").SetValue("创建版本", GEB7ServiceManager.WorkBenchService.Version);
                GEB7ServiceManager.SlnService.SaveSln();
                GEB7ServiceManager.WorkBenchService.Title = GEB7ServiceManager.SlnService.CurrentSln.FullName;
            }));
        }

        /// <summary>
        /// Prepares the model of a new-bid window for the chosen tender. It applies the template
        /// selections, reloads the region add-ins, reads the tender's union and CA settings, clears
        /// the tenderer name, and asks for a section or group when the tender has several.
        /// </summary>
        public static void PreCreateTB(NewBidSolution bid, Template template, string zbFile)
        {
            try
            {
                // Each assignment runs its setter, so region and industry reload their lists
                // before the template's values replace the defaults.
                bid.Model.Region = template.Region;
                bid.Model.Industry = template.Industry;
                bid.Model.Profession = template.Profession;
                //移除标书生成器加载的地区Addins
                GEB7ServiceManager.AddInsService.RemoveRegionAdins();
                // Region add-ins are removed and then reloaded, in that order, so the add-ins
                // follow the region just chosen.
                GEB7ServiceManager.AddInsService.InitRegionAddIns();

                // The SrcProject setter reads the union and CA settings before InitMulSelection
                // shows any selection dialog.
                bid.Model.SrcProject = zbFile;
                bid.Model.TendererName = string.Empty;
                bid.Model.InitMulSelection(bid.Model.SrcProject);
            }
            catch (Exception ex)
            {
                MessageInfo.ShowFailInfo(ex.Message);
                // Clearing the path runs the setter again, for a bid solution with the empty path.
                bid.Model.SrcProject = "";
            }
        }

        /// <summary>
        /// Creates a bid solution at filepath from a tender. The tender must pass CheckZBFile,
        /// which also reports BIM use. After InitSln, the BIM flag, tenderer name and union choice
        /// are written, the bid trees built and the data synced; the save is then queued on the
        /// dispatcher.
        /// </summary>
        public static void CreateTB(string @filepath, Template template, string SrcProject, string TendererName, bool UniteTB, string requiredVersion)
        {
            if (string.IsNullOrEmpty(GEB7ServiceManager.WorkBenchService.Version) || GEB7ServiceManager.WorkBenchService.Version != requiredVersion)
                throw new Exception(string.Format("工具版本{0}与模板[{1}]不兼容", GEB7ServiceManager.WorkBenchService.Version, requiredVersion));
            if (System.IO.File.Exists(@filepath))
                System.IO.File.Delete(@filepath);

            #region 招标文件检测，如果合法，则读取BIM信息
            bool IsUseBIM = false;
            string Errormess = "";
            // A failed check throws with the wrapped message from CheckZBFile. This happens after
            // any existing file at filepath has been deleted.
            if (!SolutionModel.CheckZBFile(SrcProject, ref Errormess, ref IsUseBIM))
            {
                throw new Exception(Errormess);
            }
            #endregion
            GEB7ServiceManager.SlnService.CurrentSln.InitSln(@filepath, SrcProject);
            try
            {
                setNodeValueByPath("Visible", "BIM文件", IsUseBIM);
                if (string.IsNullOrEmpty(TendererName))
                {
                    GEB7Logger.Error("注意：投标人名称丢失！");
                }
                else
                {
                    setNodeValueByPath("投标人名称", "投标基本信息", TendererName);
                    setNodeValueByPath("投标人名称", "投标基本信息/投标人基本信息", TendererName);
                    setNodeValueByPath("投标人名称", "投标基本信息/开标一览表信息", TendererName);
                    setNodeValueByPath("投标人名称", "示范文本/投标/商务标", TendererName);
                    setNodeValueByPath("投标人名称", "投标基本信息/投标人基本信息", TendererName);
                }

                // The union flag follows the UniteTB argument alone; the caller is expected to
                // have combined it with the tender's permission.
                if (UniteTB)
                {
                    setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.TrueString);
                    setNodeValueByPath("是否接受联合体投标", "示范文本/投标/投标文件", Boolean.TrueString);
                }
                else
                {
                    setNodeValueByPath("是否接受联合体投标", "示范文本/投标/商务标", Boolean.FalseString);
                    setNodeValueByPath("是否接受联合体投标", "示范文本/投标/投标文件", Boolean.FalseString);
                }

                //设置投标文件格式的数据
                IntiTreeView(SrcProject);
                GEB7ServiceManager.SlnService.OnSyncDataXml(null, null);
            }
            catch (Exception e)
            {
                GEB7Logger.Error("SaveHandler :", e);
                MessageInfo.ShowFailInfo("数据同步异常:" + e.Message);
                // Setup errors are logged and shown but not rethrown, and the deferred save below
                // is skipped.
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                new DataModel("设置").SetValue("创建版本", GEB7ServiceManager.WorkBenchService.Version);
                GEB7ServiceManager.SlnService.SaveSln();
                GEB7ServiceManager.WorkBenchService.Title = GEB7ServiceManager.SlnService.CurrentSln.FullName;
            }));
        }

        /// <summary>
        /// Opens an existing solution. The tool version must equal requiredVersion, the project's
        /// region, industry and profession are pushed to the services, and the installed template
        /// must have a Data.xml. A different template tool version only warns before OpenSln runs.
        /// </summary>
        public static void Open(string @file, string requiredVersion)
        {
            
            if (string.IsNullOrEmpty(GEB7ServiceManager.WorkBenchService.Version) || GEB7ServiceManager.WorkBenchService.Version != requiredVersion)
                throw new Exception(string.Format("工具版本{0}与工程项目[{1}]不兼容", GEB7ServiceManager.WorkBenchService.Version, requiredVersion));

            XmlDocument xmlDoc = LaunchHelper.UnZipDataXml(@file);
            // The template values come from the project's own settings in its Data.xml, not from
            // this model's selections; the second industry is null.
            Template template = new Template(Value(xmlDoc, "设置/地区", "Value"), Value(xmlDoc, "设置/行业", "Value"), Value(xmlDoc, "设置/专业", "Value"),null);

            GEB7ServiceManager.WorkBenchService.RegionType = template.Region;
            GEB7ServiceManager.SlnService.CurrentSln.Region = template.Region;
            GEB7ServiceManager.SlnService.CurrentSln.Industry = template.Industry;
            GEB7ServiceManager.SlnService.CurrentSln.Profession = template.Profession;
            GEB7ServiceManager.WorkBenchService.ProfessionType = template.Profession;
            var temppath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(), template.Industry,
                    template.Profession);
            // A missing template Data.xml stops the open with a reinstall message.
            if (!File.Exists(Path.Combine(temppath, "Data.xml")))
            {
                throw new Exception(string.Format("模板[{0}]缺失文件，请尝试重新安装。", template?.TemplateName));
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(temppath, "Data.xml"));
            string templateVersion = Value(doc, "设置/工具版本", "Value");
            // An empty template version also triggers the warning; opening continues either way.
            if (string.IsNullOrEmpty(templateVersion) || templateVersion != requiredVersion)
            {
                MessageInfo.ShowWarningInfo(string.Format("该工程版本{0}与最新模板{1}不兼容，将无法生成标书！", requiredVersion, templateVersion));
            }
            GEB7ServiceManager.SlnService.OpenSln(@file,null);
        }
        /// <summary>
        /// 更新地区插件加载路径，在新建解决方案时提前验证地区插件是否存在
        /// </summary>
        /// <param name="template"></param>
        public static void InitRegionAddInsByTemplate(string template)
        {
            // template is a template folder. Its Data.xml settings set the region, industry and
            // profession on the workbench and solution before a new solution is created, and a
            // missing Data.xml throws.
            if (!File.Exists(Path.Combine(template, "Data.xml")))
            {
                throw new Exception(string.Format("模板[{0}]缺失文件，请尝试重新安装。", template));
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(template, "Data.xml"));
            GEB7ServiceManager.WorkBenchService.RegionType = Value(doc, "设置/地区");
            GEB7ServiceManager.SlnService.CurrentSln.Region = Value(doc, "设置/地区");
            GEB7ServiceManager.SlnService.CurrentSln.Industry = Value(doc, "设置/行业");
            GEB7ServiceManager.SlnService.CurrentSln.Profession = Value(doc, "设置/专业");
            GEB7ServiceManager.WorkBenchService.ProfessionType = Value(doc, "设置/专业");
        }



        public static string Value(XmlDocument doc, string path, string attr = "Value")
        {
            // A null or empty path reads the attribute from the document element itself.
            return Value(string.IsNullOrEmpty(path) ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode(path), attr);
        }
        public static string Value(XmlNode node, string attr = "Value")
        {
            // Returns null when the node is missing or not an element. A missing attribute on an
            // existing element gives "", as XmlElement.GetAttribute does.
            return (node as XmlElement)?.GetAttribute(attr);
        }


        #endregion
    }
}
