/*
 * Works on a bid package that is extracted into a temporary folder unique to each instance.
 * ParseFile checks that the package is a zip and reads its comment to set the static LookMode.
 * Decrypt turns the encrypted file in that folder into GEFile.zip plus CAInfo.xml, Check verifies
 * the signature and Unzip extracts an archive. GetAllTableItems then groups the PDFs it finds into
 * a NavBar tree. GetRegion maps a file suffix to a region, DocType and procurement flag using
 * region Config.json files found through registry keys, and caches the suffixes in sufList.
 * IsEncrypt and Check read DocType, so GetRegion has to set it first.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DALMELIO.BidViewer
{
    public class BVService
    {
        /// <summary>
        /// Fixed names of files inside TempFolder: the encrypted package, the decrypted zip and the
        /// CA information used for signature checks.
        /// </summary>
        internal const string encGEFile = "GEFile.enc";
        internal const string encGEFile2 = "GEFile.GTBS.enc";

        internal const string TempFile = "ZTBTempFile";
        internal const string zipGEFile = "GEFile.zip";
        internal const string zipGEFile2 = "GEFile.gzbs";
        internal const string cAInfoFile = "CAInfo.xml";
        /// <summary>
        /// Static, so it is shared by all instances; ParseFile resets it on every call.
        /// </summary>
        internal static bool LookMode = false;
        public string TempFolder;
        /// <summary>
        /// Suffix cache filled by the first GetRegion scan; later calls search only this list.
        /// </summary>
        private List<SuffixInfo> sufList = new List<SuffixInfo>();

        private string[] ShowName = new string[] { "投标文件", "招标文件" };

        /// <summary>
        /// Accumulator that GetAllPDFFiles appends to recursively; GetAllTableItems resets it
        /// before each scan.
        /// </summary>
        private List<NavBar> FileList = new List<NavBar>();

        /// <summary>
        /// TempFolder becomes &lt;base dir&gt;\ZTBTempFile\&lt;ticks&gt;\; GetTempFolder creates
        /// only the ZTBTempFile parent, not the ticks subfolder.
        /// </summary>
        public BVService()
        {
            string tick = DateTime.Now.Ticks.ToString();
            TempFolder = GetTempFolder(TempFile) + tick + "\\";
        }

        /// <summary>
        /// Returns an error message for a non-zip file, or null on success.
        /// </summary>
        public static string ParseFile(string zbFile)
        {
            if (!ZipHelper.IsZipFile(zbFile))
            {
                return "选择有误，不是标书文件！";
            }
            LookMode = false;
            #region 从文件中读取审批意见并存储到IniFile中，判断是否需要按照完全查看模式
            // The zip comment is written as Approved.ini so it can be read as INI text. LookMode
            // becomes true only when key Approved in section Approved is present and converts to
            // false. The temporary file is deleted afterwards.
            string comment = ZipHelper.ReadZipFileComment(zbFile);
            if (!string.IsNullOrEmpty(comment))
            {
                string IniFile = AppDomain.CurrentDomain.BaseDirectory + "Approved.ini";
                File.WriteAllText(IniFile, comment);
                var valueByKey = IniFileHelper.ContentValue("Approved", "Approved", IniFile);
                if (!string.IsNullOrEmpty(valueByKey) && !valueByKey.ToBoolean())
                {
                    LookMode = true;
                }
                File.Delete(IniFile);
            }
            #endregion
            return null;
        }

        /// <summary>
        /// 获取类型，针对投标文件地区模板分类
        /// </summary>
        public string DocType { get; private set; }
        public string IsGovernmentProcurement { get; set; }

        #region 查看规程
        /// <summary>
        /// The encrypted source is GEFile.enc if it exists, otherwise GEFile.GTBS.enc, otherwise
        /// the first *.enc found in TempFolder, which may be null. Returns false at once when
        /// decryption fails or reports a message.
        /// </summary>
        public virtual bool Decrypt(ref string msg)
        {
            try
            {
                var encFile = string.Format("{0}{1}", TempFolder, encGEFile);
                string zipFile = string.Format("{0}{1}", TempFolder, zipGEFile);
                string caInfoFile = string.Format("{0}{1}", TempFolder, cAInfoFile);
                if (!File.Exists(encFile))
                    encFile = string.Format("{0}{1}", TempFolder, encGEFile2);
                if (!File.Exists(encFile))
                    encFile = GetEncFile();
                int count = 3;
                do
                {
                    // After a successful decrypt, waits up to 50 × 100 ms = 5 s for the zip to
                    // appear before checking it.
                    if (DALMELIO.Core.Util.SecurityHelper.Decrypt(encFile, zipFile, caInfoFile, ref msg)
                        && string.IsNullOrEmpty(msg))
                    {
                        for (int i = 50; !File.Exists(zipFile) && i > 0; i--)
                        {
                            //等带文件生成及主键锁定
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        return false;
                    }
                    count--;
                } while (!ZipHelper.CheckZip(zipFile) && count > 0);
                // count starts at 3 and drops after each pass. A valid zip after the first pass
                // leaves 2, giving true; after a second pass it leaves 1, still true. Three
                // invalid passes reach 0, giving false.
                return count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 校验CA生成的签名文件
        /// </summary>
        /// <returns></returns>
        public virtual bool Check
        {
            // Prefers GEFile.zip, then GEFile.gzbs, but signs against the encrypted file when
            // IsEncrypt is true. If none of them exists there is nothing to verify and the result
            // is true; exceptions are logged and give false.
            get
            {
                try
                {
                    var zipFile = string.Format("{0}{1}", TempFolder, zipGEFile);
                    if (!File.Exists(zipFile))
                        zipFile = string.Format("{0}{1}", TempFolder, zipGEFile2);

                    if (IsEncrypt)
                        zipFile = GetEncFile();
                    if (File.Exists(zipFile))
                    {
                        var caInfoFile = string.Format("{0}{1}", TempFolder, cAInfoFile);
                        var msg = string.Empty;
                        return DALMELIO.Core.Util.SecurityHelper.VerifySign(zipFile, caInfoFile, ref msg);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("校验CA签名_Check", ex);
                    return false;
                }
            }
        }
        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="ZIPFile">需要解压缩的 zip 文件。</param>
        /// <param name="FolderPath">解压缩的目标路径。如果为空，则默认为当前根目录。</param>
        /// <returns>解压是否成功。</returns>
        public bool Unzip(string ZIPFile, string FolderPath)
        {
            try
            {
                // Up to five delete attempts, 200 ms apart, for a folder that may still be locked.
                // After the fifth failure, extraction proceeds into the existing folder.
                for (int i = 0; i < 5; i++)
                {
                    //删除目录前应该确认目录是否存在
                    if (!Directory.Exists(FolderPath))
                    {
                        break;
                    }
                    try
                    {
                        Directory.Delete(FolderPath, true);//删除目录
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(200);
                        continue;
                    }
                }
                // Only an archive that passes CheckZip is extracted; any other file returns false
                // without throwing.
                if (ZipHelper.CheckZip(ZIPFile))//检验是否是zip文件.
                {
                    ZipHelper.UnZipFile(ZIPFile, FolderPath);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (IOException e)
            {
                // IO errors are rethrown with the archive path appended, so callers see which
                // package failed.
                throw new IOException("UnZIP File IOException :" + e.Message + ZIPFile);
            }
            catch (Exception e)
            {
                throw new Exception("UnZIP File Exception :" + ZIPFile + e);
            }
        }
        #endregion

        /// <summary>
        /// 获得所有页面
        /// </summary>
        /// <returns></returns>
        public List<NavBar> GetAllTableItems()
        {
            try
            {
                // FileList must be cleared first, because GetAllPDFFiles appends to it and returns
                // that same list.
                FileList = new List<NavBar>();
                var allNavBar = GetAllPDFFiles(new DirectoryInfo(TempFolder));

                // Files group by Title, the name before the first dot. Example: ...\A\报价.pdf and
                // ...\B\报价.pdf form one entry 报价. Its path is taken from the first file, and its
                // children are named A and B after their folders.
                var a = allNavBar.GroupBy(m => m.Title);
                var navlist = a.ToList();

                var toolList = new List<NavBar>();
                foreach (var aa in navlist)
                {
                    NavBar nav = new NavBar("");
                    nav.Title = aa.Key;
                    nav.FilePath = aa.FirstOrDefault().FilePath;
                    nav.NavBars = aa.ToList();

                    nav.NavBars.ForEach(nv =>
                    {
                        //获取当前文件所在文件夹名称
                        var s = nv.FilePath.Substring(0, nv.FilePath.LastIndexOf('\\'));
                        nv.Name = s.Substring(s.LastIndexOf('\\') + 1);
                        //如果文件名包含 招标文件，则 父级文件夹名称 为 招标文件
                        if (ShowName.Contains(System.IO.Path.GetFileNameWithoutExtension(nv.FilePath)))
                        {
                            nv.Name = System.IO.Path.GetFileNameWithoutExtension(nv.FilePath);
                        }
                    });

                    toolList.Add(nav);
                }

                return toolList;
            }
            catch (Exception ex)
            {
                // Any failure during the scan or the path parsing is reported as a damaged file,
                // with the cause kept as the inner exception.
                throw new FileLoadException("文件损坏，无法打开", ex);
            }
        }

        /// <summary>
        /// 获得文件夹下的所有PDF
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public List<NavBar> GetAllPDFFiles(DirectoryInfo dir)
        {
            // Walks files and then subfolders depth-first. The .pdf extension is matched
            // case-insensitively. Title is the text before the first dot, so a.b.pdf yields a.
            foreach (FileInfo file in dir.GetFiles())
            {
                if (".pdf".Equals(file.Extension.ToLower()))
                {
                    FileList.Add(new NavBar(file.FullName) { Title = file.Name.Split('.')[0] });
                }
            }
            //获得所有文件夹
            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                GetAllPDFFiles(d);//循环遍历
            }
            return FileList;
        }

        /// <summary>
        /// 获得地区名称，如：江西、陕西等
        /// <param name="suffix"></param>
        /// <returns></returns>
        /// </summary>
        public string GetRegion(string suffix)
        {
            try
            {
                // Returns null for an empty suffix, without changing DocType.
                if (string.IsNullOrEmpty(suffix))
                {
                    return null;
                }
                string regionName = null;

                // First call: for each region in the template, locates its folder through the
                // registry and reads its suffix object. Each property there is named by a bid type
                // and holds an array of suffixes.
                if (sufList == null || sufList.Count == 0)
                {
                    foreach (var region in (JArray)GEB7ServiceManager.SlnService.Template["regions"])
                    {
                        var suffixRegionName = ((JValue)region["name"]).ToString();
                        var regionDir = this.GetRegionTemplatePath(suffixRegionName);
                        if (!string.IsNullOrEmpty(regionDir) && Directory.Exists(regionDir))
                        {
                            var joRegion = this.GetRegionConfig(suffixRegionName, regionDir);
                            JToken vSuffix;
                            if (joRegion != null && joRegion.TryGetValue("suffix", out vSuffix))
                            {
                                foreach (var jArr in vSuffix.ToArray())
                                {
                                    foreach (var jArrChildren in jArr)
                                    {
                                        var suffixList = jArrChildren.Children();
                                        foreach (var item in suffixList)
                                        {
                                            if (item.ToSafeString().ToLower().Equals(suffix.ToLower()))
                                            {
                                                // A later region matching the same suffix overwrites
                                                // the earlier match, so in this scan the last match
                                                // wins.
                                                regionName = suffixRegionName;
                                                this.DocType = ((JProperty)jArr).Name;
                                                // gpt and gpz suffixes, compared case-insensitively,
                                                // mark government procurement as 是; every other
                                                // matched suffix gives 否.
                                                if ("gpt".Equals(suffix.ToLower()) || "gpz".Equals(suffix.ToLower()))
                                                {
                                                    this.IsGovernmentProcurement = "是";
                                                }
                                                else
                                                {
                                                    this.IsGovernmentProcurement = "否";
                                                }
                                            }
                                        }


                                        // SuffixName stores the lowercased text of the whole
                                        // suffix array. The cached lookup therefore matches the
                                        // suffix wrapped in double quotes against that text.
                                        sufList.Add(new SuffixInfo
                                        {
                                            BidType = ((JProperty)jArr).Name,
                                            RegionName = suffixRegionName,
                                            SuffixName = jArrChildren.ToSafeString().ToLower()
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the first scan, the cached path uses the first matching entry. If the
                    // first scan found nothing to cache, sufList stays empty and the next call
                    // scans again.
                    var tmplist = sufList.FindAll(x => x.SuffixName.Contains("\"" + suffix.ToLower() + "\""));
                    if (tmplist == null || tmplist.Count == 0)
                    {
                        return null;
                    }
                    if (tmplist.Count == 1)
                    {
                        this.DocType = tmplist[0].BidType;
                        if ("gpt".Equals(suffix.ToLower()) || "gpz".Equals(suffix.ToLower()))
                        {
                            this.IsGovernmentProcurement = "是";
                        }
                        else
                        {
                            this.IsGovernmentProcurement = "否";
                        }
                        return tmplist[0].RegionName;
                    }
                    else
                    {
                        this.DocType = tmplist[0].BidType;
                        if ("gpt".Equals(suffix.ToLower()) || "gpz".Equals(suffix.ToLower()))
                        {
                            this.IsGovernmentProcurement = "是";
                        }
                        else
                        {
                            this.IsGovernmentProcurement = "否";
                        }
                        return tmplist[0].RegionName;
                    }
                }
                return regionName;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("判断地区发生异常", ex);
                // Failures are logged and rethrown as NotSupportedException, wrapping the original
                // exception.
                throw new NotSupportedException("判断地区发生异常", ex);
            }
        }

        /// <summary>
        /// 是否是加密文件
        /// </summary>
        public bool IsEncrypt
        {
            get
            {
                // Anything other than a 投标 document is treated as not encrypted, whatever files
                // exist.
                if (!DocType.Equals("投标"))
                    return false;
                if (DocType.Equals("投标"))
                {
                    if (File.Exists(Path.Combine(TempFolder, encGEFile)))
                        return true;
                    if (File.Exists(Path.Combine(TempFolder, encGEFile2)))
                        return true;
                }
                //判断文件夹下是否有加密文件
                if (ExistEncFile())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 判断文件夹下是否有.enc文件
        /// </summary>
        private bool ExistEncFile()
        {
            if (Directory.Exists(TempFolder))
            {
                var encFileList = new DirectoryInfo(TempFolder).GetFiles("*.enc");
                if (encFileList != null && encFileList.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取.enc文件
        /// </summary>
        /// <returns></returns>
        private string GetEncFile()
        {
            if (Directory.Exists(TempFolder))
            {
                // GetFiles order is not guaranteed, so with several .enc files the choice among
                // them is unspecified. Returns null when the folder or any .enc file is missing.
                var encFileList = new DirectoryInfo(TempFolder).GetFiles("*.enc");
                if (encFileList != null && encFileList.Count() > 0)
                {
                    return encFileList[0].FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// 获得临时文件夹
        /// </summary>
        /// <returns></returns>
        private string GetTempFolder(string TempFolderName)
        {
            //获得工作目录
            string Baseurl = AppDomain.CurrentDomain.BaseDirectory;
            //工作目录下的临时文件夹
            Baseurl += TempFolderName + "\\";
            if (!Directory.Exists(Baseurl))
            {
                Directory.CreateDirectory(Baseurl);
            }
            return Baseurl;
        }

        /// <summary>
        /// 获取地区配置信息
        /// 
        /// </summary>
        /// <param name="region"></param>
        /// <param name="regionDir"></param>
        /// <returns></returns>
        public JObject GetRegionConfig(string region, string regionDir = null)
        {
            JObject joRegion = null;
            // Falls back to the registry lookup when the given folder is empty or missing. Returns
            // null when no Config.json exists there.
            if (string.IsNullOrEmpty(regionDir) || !Directory.Exists(regionDir))
            {
                regionDir = this.GetRegionTemplatePath(region);
            }
            var configPath = Path.Combine(regionDir, "Config.json");
            if (File.Exists(configPath))
            {
                joRegion = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(File.ReadAllText(configPath));
            }
            return joRegion;
        }

        /// <summary>
        /// 获取地区模板文件目录
        /// 本机安装的是哪个程序，则从哪个程序中读取配置，如果都没安装，则从GEB读取
        /// </summary>
        /// <param name="regionName"></param>
        /// <returns></returns>
        public string GetRegionTemplatePath(string regionName)
        {
            // Keys are tried in this order under HKEY_CURRENT_USER, and the first one that names
            // an existing folder wins.
            string[] configs = new string[] { "SOFTWARE\\GPZ7\\Template", "SOFTWARE\\GPT7\\Template", "SOFTWARE\\GTB7\\Template", "SOFTWARE\\GZB7.6\\Template", "SOFTWARE\\DALMELIO\\Template" };
            return InitPath(configs, regionName);
        }
        public string InitPath(string[] configs, string regionName)
        {
            string region = string.Empty;
            try
            {
                foreach (var config in configs)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(config);
                    if (key != null)
                    {
                        // If no key gives an existing folder, the value from the last key that
                        // does exist is kept, which may be empty or name a missing folder.
                        // GetRegion checks Directory.Exists before using it.
                        region = key.GetValue(regionName).ToSafeString();
                        if (!string.IsNullOrEmpty(region) && Directory.Exists(region))
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
                // Any registry access error yields an empty path.
                region = string.Empty;
            }
            return region;
        }
    }
}
