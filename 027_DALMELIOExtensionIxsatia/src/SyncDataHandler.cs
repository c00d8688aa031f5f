/*
 * Unpacks a zipped tender package into a per-instance temp folder, checks its files and signature,
 * and copies its data into the current project for the 房建市政 industry. Init must run first, because
 * it fills TempPath and sets ZBFile, and every other public method reads files from TempPath.
 * Verify, PreGetBidSections, CheckForUpdate and SyncData each branch on CurrentSln.Industry and
 * Profession and throw for any combination they do not list. All XML reads and writes go through
 * the Value and SynValue helpers, which address nodes by XPath relative to the document element
 * and attributes by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.SyncProtocol;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// Handler created by SyncDataProvider; one instance keeps one temp folder and one package path
    /// across its calls.
    /// </summary>
    public class SyncDataHandler : ISyncProtocolHandler
    {
        /// <summary>
        /// Path of the package last passed to Init; set only after unpacking succeeds, and unzipped
        /// again by SyncData into WordDir/招标书.
        /// </summary>
        public string ZBFile
        {
            get;
            set;
        }

        /// <summary>
        /// Temp folder for this instance: the system temp path, then DALMELIO, then ZBTempFile with
        /// a non-negative random suffix, e.g. ZBTempFile12345. It is fixed at construction, so
        /// repeated Init calls reuse and wipe the same folder.
        /// </summary>
        private string TempPath = Path.Combine(Path.GetTempPath(), "DALMELIO", "ZBTempFile" + new Random().Next());
        public SyncDataHandler()
        {
        }
        /// <summary>
        /// Unpacks src into TempPath and returns the text of the 版本 element under the root of
        /// GEB7Version.xml. Throws when src is not an existing file; an XML load error or a null
        /// dereference follows when GEB7Version.xml is missing, malformed or lacks 版本.
        /// </summary>
        public string Init(string src)
        {
            if (!File.Exists(src))
            {
                throw new System.Exception("指定的招标文件不存在或占用中");
            }

            // Deleting the folder recursively first keeps files from an earlier package out of
            // this one.
            if (Directory.Exists(TempPath))
            {
                Directory.Delete(TempPath, true);
            }
            Directory.CreateDirectory(TempPath);

            // Extracts into TempPath, which at this point exists and is empty.
            ZipHelper.UnZipFile(src, TempPath);

            // The folder is checked before ZBFile is recorded, so a failure here leaves ZBFile at
            // its previous value.
            if (!Directory.Exists(TempPath))
            {
                throw new Exception("招标文件解包失败");
            }
            ZBFile = src;


            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(Path.Combine(TempPath, "GEB7Version.xml"));
            // InnerText dereferences the selected node directly, so a missing 版本 element throws
            // rather than returning null.
            return InnerText(xmlDocument, "版本");
        }
        /// <summary>
        /// Returns a list holding exactly one section read from GEFile/DALMELIO.xml for the listed
        /// professions, and always sets IsMul_Bider_Section to false. Guid is left empty, and
        /// IsAllowUnite is true only when the 是否接受联合体 attribute is exactly 是, so a missing
        /// attribute gives false.
        /// </summary>
        public List<BidSection> PreGetBidSections(ref bool IsMul_Bider_Section)
        {
            bool LBidISMul_Bider_Section = false;
            List<BidSection> ret = new List<BidSection>();

            // Any other industry throws before the flag is assigned, leaving the caller's value
            // unchanged.
            if (GEB7ServiceManager.SlnService.CurrentSln.Industry == "房建市政")
            {
                switch (GEB7ServiceManager.SlnService.CurrentSln.Profession)
                {
                    case "自定义（无清单）":
                    case "自定义（有清单）":
                    case "监理":
                    case "施工":
                    case "资格预审":
                        //解析GEB7.XML
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        // Code and name are the 编码 and 名称 attributes of the 标段 element, and the
                        // other two come from its 评标办法 child; a missing element yields null for
                        // that field rather than an exception.
                        ret.Add(new BidSection
                        {
                            Guid = "",
                            BidCode = Value(xmlDoc, "标段", "编码"),
                            BidName = Value(xmlDoc, "标段", "名称"),
                            IsAllowUnite = Value(xmlDoc, "标段/评标办法", "是否接受联合体") == "是",
                            EvaluationName = Value(xmlDoc, "标段/评标办法", "名称")
                        });
                        break;
                    default:
                        throw new System.Exception(string.Format("尚不支持【{0}-{1}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry, GEB7ServiceManager.SlnService.CurrentSln.Profession));
                }
                IsMul_Bider_Section = LBidISMul_Bider_Section;
            }
            else
            {
                throw new System.Exception(string.Format("尚不支持【{0}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry));
            }
            return ret;
        }
        /// <summary>
        /// Checks the unpacked package in a fixed order and throws on the first failure: the three
        /// top-level files, then the signature of GEFile.zip, then the files unpacked under GEFile.
        /// It returns nothing; success means no exception was raised.
        /// </summary>
        public void Verify()
        {
            if (GEB7ServiceManager.SlnService.CurrentSln.Industry == "房建市政")
            {
                switch (GEB7ServiceManager.SlnService.CurrentSln.Profession)
                {
                    case "监理":
                    case "施工":
                    case "自定义（无清单）":
                    case "自定义（有清单）":
                    case "资格预审":
                        // The top-level files are checked before any XML is parsed, so a missing
                        // file reports its own name instead of an XML load error.
                        if (!File.Exists(Path.Combine(TempPath, "CAInfo.xml")))
                        {
                            throw new System.Exception("缺失文件[CAInfo.xml]");
                        }
                        if (!File.Exists(Path.Combine(TempPath, "GEB7Version.xml")))
                        {
                            throw new System.Exception("缺失文件[GEB7Version.xml]");
                        }
                        if (!File.Exists(Path.Combine(TempPath, "GEFile.zip")))
                        {
                            throw new System.Exception("缺失文件[GEFile.zip]");
                        }

                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.Load(Path.Combine(TempPath, "CAInfo.xml"));
                        // The signature text is the 文件数字信息/数字签名 element of CAInfo.xml and is
                        // checked against GEFile.zip, so the files under GEFile are inspected only
                        // after the signature passes.
                        if (!SecurityHelper.VerifySign(Path.Combine(TempPath, "GEFile.zip"), InnerText(xmlDocument, "文件数字信息/数字签名")))
                        {
                            throw new System.Exception("招标文件校验签名失败！");
                        }
                        if (!File.Exists(Path.Combine(TempPath, "GEFile", "DALMELIO.xml")))
                        {
                            throw new System.Exception("缺失文件[DALMELIO.xml]");
                        }
                        if (!File.Exists(Path.Combine(TempPath, "GEFile", "招标项目.xml")))
                        {
                            throw new System.Exception("缺失文件[招标项目.xml]");
                        }
                        // Either PDF satisfies the check, e.g. a package with only 资审文件.pdf
                        // passes; the message names 招标文件.pdf in both cases.
                        if (!File.Exists(Path.Combine(TempPath, "GEFile", "招标文件.pdf")) && !File.Exists(Path.Combine(TempPath, "GEFile", "资审文件.pdf")))
                        {
                            throw new System.Exception("缺失文件[招标文件.pdf]");
                        }
                        break;
                    default:
                        throw new System.Exception(string.Format("尚不支持解析【{0}-{1}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry, GEB7ServiceManager.SlnService.CurrentSln.Profession));
                }
            }
            else
            {
                throw new System.Exception(string.Format("尚不支持解析【{0}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry));
            }
        }
        /// <summary>
        /// 检查招标文件与工程下列信息是否一致
        /// 1.地区、行业、专业
        /// 2.项目编码
        /// 3.是否接受联合体
        /// </summary>
        public void CheckForUpdate()
        {
            // Each comparison reads attributes of the root element of 招标文件/DALMELIO.xml under
            // TempPath and compares them as strings with project values converted by ToSafeString;
            // the first mismatch throws, so later checks are skipped.
            if (GEB7ServiceManager.SlnService.CurrentSln.Industry == "房建市政")
            {
                switch (GEB7ServiceManager.SlnService.CurrentSln.Profession)
                {
                    case "监理":
                    case "施工":
                    case "自定义（有清单）":
                    case "自定义（无清单）":
                    case "资格预审":
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(Path.Combine(TempPath, "招标文件", "DALMELIO.xml"));
                        DataModel dm = new DataModel("设置");
                        // Region, industry and profession must all match exactly; a difference in
                        // any one raises the same message.
                        if (Value(xmlDoc, "", "地区") != ((Object)dm.GetValue("地区")).ToSafeString() ||
                            Value(xmlDoc, "", "行业") != ((Object)dm.GetValue("行业")).ToSafeString() ||
                            Value(xmlDoc, "", "专业") != ((Object)dm.GetValue("专业")).ToSafeString()
                            )
                        {
                            throw new Exception("招标文件类型与工程不一致！");
                        }

                        dm = new DataModel("投标基本信息/项目情况");
                        // The package root's 编码 attribute must equal the project's 项目编码, e.g.
                        // package ABC against project ABD throws with ABC in the message.
                        if (Value(xmlDoc, "", "编码") != ((Object)dm.GetValue("项目编码")).ToSafeString())
                        {
                            throw new Exception($"招标文件项目[{Value(xmlDoc, "", "编码")}]与工程不一致！");
                        }

                        dm = new DataModel("评标办法/设置/基本信息");
                        // The raw attribute text is compared, e.g. 是 in the package against 否 in
                        // the project throws, and the message embeds the package's value.
                        if (Value(xmlDoc, "标段/评标办法", "是否接受联合体") != ((Object)dm.GetValue("是否接受联合体")).ToSafeString())
                        {
                            throw new Exception($"招标文件[{Value(xmlDoc, "标段/评标办法", "是否接受联合体")}联合体投标]与工程不一致！");
                        }
                        break;
                    default:
                        throw new Exception(string.Format("尚不支持解析【{0}-{1}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry, GEB7ServiceManager.SlnService.CurrentSln.Profession));
                }
            }
            else
            {
                throw new System.Exception(string.Format("尚不支持解析【{0}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry));
            }
        }
        /// <summary>
        /// 同步数据（检查更新）
        /// 包括：
        /// 1.投标基本信息
        /// 2.评标办法
        /// 3.水印信息里面的GUID
        /// </summary>
        public void SyncData()
        {
            // For the 房建市政 industry, the CA type is written to 投标人基本信息 before the profession is
            // checked, so an unsupported profession still throws only after that write.
            if (GEB7ServiceManager.SlnService.CurrentSln.Industry == "房建市政")
            {

                DataModel dm = new DataModel("投标基本信息/投标人基本信息");
                // The bidder is asked for the CA type while none is chosen; Cancel (空) leaves it empty.
                if (string.IsNullOrEmpty(DALMELIO.Extension.Ixsatia.Command.CATypeClass.选择的CA方式))
                {
                    // The choice is stored in a static field, so it is shared by every handler
                    // instance and later calls skip the prompt while it is non-empty.
                    var chosen = SelectCA.SelectCAType();
                    DALMELIO.Extension.Ixsatia.Command.CATypeClass.选择的CA方式 = chosen == SelectCA.CA方式类型.空 ? string.Empty : chosen.ToString();
                }
                // SetValue runs even when the stored choice is empty, as after a cancelled prompt.
                dm.SetValue("CA类型", DALMELIO.Extension.Ixsatia.Command.CATypeClass.选择的CA方式);
                // Each listed branch repeats the same sequence: load the package XML, copy
                // attributes into the project XML, replace 评标办法, unzip the package, save Data.xml;
                // only the copied field list differs.
                switch (GEB7ServiceManager.SlnService.CurrentSln.Profession)
                {
                    case "监理":
                        //解析GEB7.XML
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        //同步工程
                        XmlDocument xmlDocProj = new DataModel().GDoc();

                        // An empty path reads from the root element, e.g. Value(xmlDoc, "", "编码")
                        // returns the 编码 attribute of the root, which is written to the Value
                        // attribute of the target node.
                        SynValue(xmlDocProj, "投标基本信息/项目情况/招标项目编号", Value(xmlDoc, "", "编码"));
                        SynValue(xmlDocProj, "投标基本信息/项目情况/招标项目名称", Value(xmlDoc, "", "名称"));
                        SynValue(xmlDocProj, "投标基本信息/项目情况/资格审查方式", Value(xmlDoc, "", "资格审查方式"));
                        SynValue(xmlDocProj, "投标基本信息/项目情况/标段编号", Value(xmlDoc, "标段", "编码"));
                        SynValue(xmlDocProj, "投标基本信息/项目情况/标段名称", Value(xmlDoc, "标段", "名称"));
                        SynValue(xmlDocProj, "投标基本信息/项目情况/招标方式", Value(xmlDoc, "", "招标方式"));
                        SynValue(xmlDocProj, "投标基本信息/招标人信息/招标人名称", Value(xmlDoc, "招标人信息", "名称"));
                        SynValue(xmlDocProj, "投标基本信息/招标人信息/招标人地址", Value(xmlDoc, "招标人信息", "地址"));
                        SynValue(xmlDocProj, "投标基本信息/招标人信息/招标人联系人", Value(xmlDoc, "招标人信息", "联系人"));
                        SynValue(xmlDocProj, "投标基本信息/招标人信息/招标人联系电话", Value(xmlDoc, "招标人信息", "电话"));
                        SynValue(xmlDocProj, "投标基本信息/招标代理信息/招标代理名称", Value(xmlDoc, "招标代理信息", "名称"));
                        SynValue(xmlDocProj, "投标基本信息/招标代理信息/招标代理地址", Value(xmlDoc, "招标代理信息", "地址"));
                        SynValue(xmlDocProj, "投标基本信息/招标代理信息/招标代理联系人", Value(xmlDoc, "招标代理信息", "联系人"));
                        SynValue(xmlDocProj, "投标基本信息/招标代理信息/招标代理联系电话", Value(xmlDoc, "招标代理信息", "电话"));
                        // The watermark GUID comes from the root's GUID attribute and lands in the
                        // Value attribute of 是否添加水印/GUID.
                        SynValue(xmlDocProj, "是否添加水印/GUID", Value(xmlDoc, "", "GUID"));

                        // Replaces the whole inner XML of the project's 评标办法 node with the
                        // package's 标段/评标办法 contents; if either node is missing this line throws,
                        // and nothing is unzipped or saved.
                        xmlDocProj.DocumentElement.SelectSingleNode("评标办法").InnerXml = xmlDoc.DocumentElement.SelectSingleNode("标段/评标办法").InnerXml;
                        var zipDir = GEB7ServiceManager.SlnService.CurrentSln.WordDir;//zip解压缩路径
                        // Unzips the original package file, not TempPath, into 招标书 under WordDir
                        // before Data.xml is written beside it.
                        ZipHelper.UnZipFile(ZBFile, Path.Combine(zipDir, "招标书"));//解压到压缩包中zip目录（"zip解压缩路径/**"）
                        // Data.xml is written after the unzip, so an unzip failure leaves any
                        // existing Data.xml untouched.
                        xmlDocProj.Save(Path.Combine(zipDir, "Data.xml"));//保存投融标文件

                        break;
                    // Besides the supervision fields, this branch copies 评标办法 and 是否允许联合体投标 from
                    // root attributes and the 是否采用信用分 and 技术标是否暗标评审 flags.
                    case "自定义（有清单）":
                        //解析GEB7.XML
                        XmlDocument xmlDocZiDingyi = new XmlDocument();
                        xmlDocZiDingyi.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        //同步工程
                        XmlDocument xmlDocProjZiDinyi = new DataModel().GDoc();

                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/招标项目编号", Value(xmlDocZiDingyi, "", "编码"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/招标项目名称", Value(xmlDocZiDingyi, "", "名称"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/招标方式", Value(xmlDocZiDingyi, "", "招标方式"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/资格审查方式", Value(xmlDocZiDingyi, "", "资格审查方式"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/评标办法", Value(xmlDocZiDingyi, "", "评标办法"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/是否允许联合体投标", Value(xmlDocZiDingyi, "", "是否允许联合体投标"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/标段名称", Value(xmlDocZiDingyi, "标段", "名称"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/项目情况/标段编号", Value(xmlDocZiDingyi, "标段", "编码"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标人信息/招标人名称", Value(xmlDocZiDingyi, "招标人信息", "名称"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标人信息/招标人地址", Value(xmlDocZiDingyi, "招标人信息", "地址"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标人信息/招标人联系人", Value(xmlDocZiDingyi, "招标人信息", "联系人"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标人信息/招标人联系电话", Value(xmlDocZiDingyi, "招标人信息", "电话"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标代理信息/招标代理名称", Value(xmlDocZiDingyi, "招标代理信息", "名称"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标代理信息/招标代理地址", Value(xmlDocZiDingyi, "招标代理信息", "地址"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标代理信息/招标代理联系人", Value(xmlDocZiDingyi, "招标代理信息", "联系人"));
                        SynValue(xmlDocProjZiDinyi, "投标基本信息/招标代理信息/招标代理联系电话", Value(xmlDocZiDingyi, "招标代理信息", "电话"));
                        // These targets sit under 基本信息 rather than 投标基本信息; SynValue skips them
                        // without error when the project XML has no such node.
                        SynValue(xmlDocProjZiDinyi, "基本信息/项目情况/是否采用信用分", Value(xmlDocZiDingyi, "", "是否采用信用分"));
                        SynValue(xmlDocProjZiDinyi, "基本信息/项目情况/技术标是否暗标评审", Value(xmlDocZiDingyi, "", "技术标是否暗标评审"));
                        SynValue(xmlDocProjZiDinyi, "是否添加水印/GUID", Value(xmlDocZiDingyi, "", "GUID"));
                        xmlDocProjZiDinyi.DocumentElement.SelectSingleNode("评标办法").InnerXml = xmlDocZiDingyi.DocumentElement.SelectSingleNode("标段/评标办法").InnerXml;
                        var zipDirZiDingyi = GEB7ServiceManager.SlnService.CurrentSln.WordDir;//zip解压缩路径
                        ZipHelper.UnZipFile(ZBFile, Path.Combine(zipDirZiDingyi, "招标书"));//解压到压缩包中zip目录（"zip解压缩路径/**"）
                        xmlDocProjZiDinyi.Save(Path.Combine(zipDirZiDingyi, "Data.xml"));//保存投融标文件

                        break;
                    // Also copies 标段类型 from the section's 项目类型 attribute and the opening settings
                    // below; it sets no 评标办法 attribute, only the node contents at the end.
                    case "自定义（无清单）":
                        //解析GEB7.XML
                        XmlDocument xmlDocZiDingyiNcl = new XmlDocument();
                        xmlDocZiDingyiNcl.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        //同步工程
                        XmlDocument xmlDocProjZiDinyiNcl = new DataModel().GDoc();

                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/招标项目编号", Value(xmlDocZiDingyiNcl, "", "编码"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/招标项目名称", Value(xmlDocZiDingyiNcl, "", "名称"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/资格审查方式", Value(xmlDocZiDingyiNcl, "", "资格审查方式"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/标段编号", Value(xmlDocZiDingyiNcl, "标段", "编码"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/标段名称", Value(xmlDocZiDingyiNcl, "标段", "名称"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/标段类型", Value(xmlDocZiDingyiNcl, "标段", "项目类型"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/项目情况/招标方式", Value(xmlDocZiDingyiNcl, "", "招标方式"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标人信息/招标人名称", Value(xmlDocZiDingyiNcl, "招标人信息", "名称"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标人信息/招标人地址", Value(xmlDocZiDingyiNcl, "招标人信息", "地址"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标人信息/招标人联系人", Value(xmlDocZiDingyiNcl, "招标人信息", "联系人"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标人信息/招标人联系电话", Value(xmlDocZiDingyiNcl, "招标人信息", "电话"));

                        SynValue(xmlDocProjZiDinyiNcl, "基本信息/项目情况/是否采用信用分", Value(xmlDocZiDingyiNcl, "", "是否采用信用分"));
                        SynValue(xmlDocProjZiDinyiNcl, "基本信息/项目情况/技术标是否暗标评审", Value(xmlDocZiDingyiNcl, "", "技术标是否暗标评审"));

                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标代理信息/招标代理名称", Value(xmlDocZiDingyiNcl, "招标代理信息", "名称"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标代理信息/招标代理地址", Value(xmlDocZiDingyiNcl, "招标代理信息", "地址"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标代理信息/招标代理联系人", Value(xmlDocZiDingyiNcl, "招标代理信息", "联系人"));
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/招标代理信息/招标代理联系电话", Value(xmlDocZiDingyiNcl, "招标代理信息", "电话"));

                        //开标信息：由系统辅助计算时限定投标报价格式
                        var systemCalc = Value(xmlDocZiDingyiNcl, "", "是否由系统辅助计算");
                        // The flag is copied whatever its value; the price constraints below are
                        // added only when it is exactly 是.
                        SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/开标信息/是否由系统辅助计算", systemCalc);
                        if (systemCalc == "是")
                        {
                            // The pattern accepts a whole number without a leading zero, a lone 0,
                            // or one digit followed by one or two decimals: 12.5 and 0.35 match,
                            // while 012 and 1.234 do not.
                            SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/开标信息/投标报价", "(^[1-9](\\d+)?(\\.\\d{1,2})?$)|(^(0){1}$)|(^\\d\\.\\d{1,2}?$)", "Pattern");
                            SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/开标信息/投标报价", "投标报价必须为大于或等于0的数字，可保留两位小数", "ErrorMsg");
                            // Maxlength is stored as the string 15; like the two attributes above,
                            // it is written on the 投标报价 node and is dropped if that node is
                            // absent.
                            SynValue(xmlDocProjZiDinyiNcl, "投标基本信息/开标信息/投标报价", "15", "Maxlength");
                        }

                        SynValue(xmlDocProjZiDinyiNcl, "是否添加水印/GUID", Value(xmlDocZiDingyiNcl, "", "GUID"));
                        xmlDocProjZiDinyiNcl.DocumentElement.SelectSingleNode("评标办法").InnerXml = xmlDocZiDingyiNcl.DocumentElement.SelectSingleNode("标段/评标办法").InnerXml;
                        var zipDirZiDingyiNcl = GEB7ServiceManager.SlnService.CurrentSln.WordDir;//zip解压缩路径
                        ZipHelper.UnZipFile(ZBFile, Path.Combine(zipDirZiDingyiNcl, "招标书"));//解压到压缩包中zip目录（"zip解压缩路径/**"）
                        xmlDocProjZiDinyiNcl.Save(Path.Combine(zipDirZiDingyiNcl, "Data.xml"));//保存投融标文件


                        break;
                    // Pre-qualification branch: 评标办法, 是否允许联合体投标 and 项目类型 are read from the section
                    // and its 评标办法 child, and each is written both under 投标基本信息 and under 基本信息.
                    case "资格预审":
                        //解析GEB7.XML
                        XmlDocument xmlDocZichengshenya = new XmlDocument();
                        xmlDocZichengshenya.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        //同步工程
                        XmlDocument xmlDocProjZichengshenya = new DataModel().GDoc();

                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/招标项目编号", Value(xmlDocZichengshenya, "", "编码"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/招标项目名称", Value(xmlDocZichengshenya, "", "名称"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/标段编号", Value(xmlDocZichengshenya, "标段", "编码"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/标段名称", Value(xmlDocZichengshenya, "标段", "名称"));
                        // The project's 评标办法 field receives the 资格审核方式 attribute, not an attribute
                        // named 评标办法.
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/评标办法", Value(xmlDocZichengshenya, "标段/评标办法", "资格审核方式"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/是否允许联合体投标", Value(xmlDocZichengshenya, "标段/评标办法", "是否接受联合体"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/项目情况/项目类型", Value(xmlDocZichengshenya, "标段", "项目类型"));
                        SynValue(xmlDocProjZichengshenya, "基本信息/项目情况/评标办法", Value(xmlDocZichengshenya, "标段/评标办法", "资格审核方式"));
                        SynValue(xmlDocProjZichengshenya, "基本信息/项目情况/是否允许联合体投标", Value(xmlDocZichengshenya, "标段/评标办法", "是否接受联合体"));
                        SynValue(xmlDocProjZichengshenya, "基本信息/项目情况/项目类型", Value(xmlDocZichengshenya, "标段", "项目类型"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标人信息/招标人名称", Value(xmlDocZichengshenya, "招标人信息", "名称"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标人信息/招标人地址", Value(xmlDocZichengshenya, "招标人信息", "地址"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标人信息/招标人联系人", Value(xmlDocZichengshenya, "招标人信息", "联系人"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标人信息/招标人联系电话", Value(xmlDocZichengshenya, "招标人信息", "电话"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标代理信息/招标代理名称", Value(xmlDocZichengshenya, "招标代理信息", "名称"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标代理信息/招标代理地址", Value(xmlDocZichengshenya, "招标代理信息", "地址"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标代理信息/招标代理联系人", Value(xmlDocZichengshenya, "招标代理信息", "联系人"));
                        SynValue(xmlDocProjZichengshenya, "投标基本信息/招标代理信息/招标代理联系电话", Value(xmlDocZichengshenya, "招标代理信息", "电话"));
                        SynValue(xmlDocProjZichengshenya, "基本信息/项目情况/是否采用信用分", Value(xmlDocZichengshenya, "", "是否采用信用分"));
                        SynValue(xmlDocProjZichengshenya, "基本信息/项目情况/技术标是否暗标评审", Value(xmlDocZichengshenya, "", "技术标是否暗标评审"));
                        SynValue(xmlDocProjZichengshenya, "是否添加水印/GUID", Value(xmlDocZichengshenya, "", "GUID"));
                        
                        xmlDocProjZichengshenya.DocumentElement.SelectSingleNode("评标办法").InnerXml = xmlDocZichengshenya.DocumentElement.SelectSingleNode("标段/评标办法").InnerXml;
                        var zipDirZichengshenya = GEB7ServiceManager.SlnService.CurrentSln.WordDir;//zip解压缩路径
                        ZipHelper.UnZipFile(ZBFile, Path.Combine(zipDirZichengshenya, "招标书"));//解压到压缩包中zip目录（"zip解压缩路径/**"）
                        xmlDocProjZichengshenya.Save(Path.Combine(zipDirZichengshenya, "Data.xml"));//保存投融标文件
                        break;
                    // Copies the same fields as the 自定义（有清单） branch except the two 基本信息 flags.
                    case "施工":
                        //解析GEB7.XML
                        XmlDocument xmlDocSg = new XmlDocument();
                        xmlDocSg.Load(Path.Combine(TempPath, "GEFile", "DALMELIO.xml"));

                        //同步工程
                        XmlDocument xmlDocProjSg = new DataModel().GDoc();

                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/招标项目编号", Value(xmlDocSg, "", "编码"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/招标项目名称", Value(xmlDocSg, "", "名称"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/招标方式", Value(xmlDocSg, "", "招标方式"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/资格审查方式", Value(xmlDocSg, "", "资格审查方式"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/评标办法", Value(xmlDocSg, "", "评标办法"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/是否允许联合体投标", Value(xmlDocSg, "", "是否允许联合体投标"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/标段名称", Value(xmlDocSg, "标段", "名称"));
                        SynValue(xmlDocProjSg, "投标基本信息/项目情况/标段编号", Value(xmlDocSg, "标段", "编码"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标人信息/招标人名称", Value(xmlDocSg, "招标人信息", "名称"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标人信息/招标人地址", Value(xmlDocSg, "招标人信息", "地址"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标人信息/招标人联系人", Value(xmlDocSg, "招标人信息", "联系人"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标人信息/招标人联系电话", Value(xmlDocSg, "招标人信息", "电话"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标代理信息/招标代理名称", Value(xmlDocSg, "招标代理信息", "名称"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标代理信息/招标代理地址", Value(xmlDocSg, "招标代理信息", "地址"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标代理信息/招标代理联系人", Value(xmlDocSg, "招标代理信息", "联系人"));
                        SynValue(xmlDocProjSg, "投标基本信息/招标代理信息/招标代理联系电话", Value(xmlDocSg, "招标代理信息", "电话"));
                        SynValue(xmlDocProjSg, "是否添加水印/GUID", Value(xmlDocSg, "", "GUID"));
                        xmlDocProjSg.DocumentElement.SelectSingleNode("评标办法").InnerXml = xmlDocSg.DocumentElement.SelectSingleNode("标段/评标办法").InnerXml;
                        var zipDirSg = GEB7ServiceManager.SlnService.CurrentSln.WordDir;//zip解压缩路径
                        ZipHelper.UnZipFile(ZBFile, Path.Combine(zipDirSg, "招标书"));//解压到压缩包中zip目录（"zip解压缩路径/**"）
                        xmlDocProjSg.Save(Path.Combine(zipDirSg, "Data.xml"));//保存投融标文件
                        break;
                    default:
                        throw new System.Exception(string.Format("尚不支持读取【{0}-{1}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry, GEB7ServiceManager.SlnService.CurrentSln.Profession));
                }
            }
            else
            {
                throw new System.Exception(string.Format("尚不支持读取【{0}】招标文件，请尝试升级软件", GEB7ServiceManager.SlnService.CurrentSln.Industry));
            }
        }
        /// <summary>
        /// Removes from the node selected by MainNodeName each child matched by sonNodeName whose
        /// GUID value is not in the work bench's Section_GUIDs, keeping only children whose GUID
        /// appears in that list.
        /// </summary>
        private void delItemByGUIDs(string MainNodeName, string sonNodeName)
        {
            var nodeMain = new DataModel(MainNodeName).Node;
            var deleNodesA = nodeMain.SelectNodes(sonNodeName);
            foreach (XmlNode bNd in deleNodesA)
            {
                if (!GEB7ServiceManager.WorkBenchService.Section_GUIDs.Contains(bNd.GetValue("GUID")))
                    nodeMain.RemoveChild(bNd);
            }
        }
        /// <summary>
        /// Maps the Name attribute of each direct child of tNode to its IsVisible attribute;
        /// children with an empty or missing Name are skipped and the first occurrence of a Name
        /// wins, e.g. two children named A with IsVisible 1 then 0 give A mapped to 1.
        /// </summary>
        private Dictionary<string, string> collectNodeVisible(XmlNode tNode)
        {
            //由于不同的评标办法端的节点Guid竟一样，导致同一节点在封装Dictionary<Guid,IsVisible>的时候数据变动:故使用Name(Guid&Name是一一对应的)作为key
            Dictionary<string, string> dtIsVisible = new Dictionary<string, string>();
            foreach (XmlNode node in tNode.ChildNodes)
            {
                var key = Value(node, "Name");
                if (!string.IsNullOrEmpty(key) && !dtIsVisible.ContainsKey(key))
                {
                    dtIsVisible.Add(key, Value(node, "IsVisible"));
                    if (node.HasChildNodes)
                    {
                        foreach (XmlNode zNode in node.ChildNodes)
                        {
                            collectNodeVisible(zNode);
                        }
                    }
                }
            }
            return dtIsVisible;
        }
        /// <summary>
        /// Sets IsVisible on each child of tNode whose non-empty Name is a key of dic, then
        /// recurses with each of that child's children as the new tNode.
        /// </summary>
        private void syncNodeVisible(XmlNode tNode, Dictionary<string, string> dic)
        {
            foreach (XmlNode node in tNode.ChildNodes)
            {
                var key = Value(node, "Name");
                // SynValue creates the attribute when absent and overwrites it otherwise; a
                // non-element node is left unchanged.
                if (!string.IsNullOrEmpty(key) && dic.ContainsKey(key)) SynValue(node, dic[key], "IsVisible");
                if (node.HasChildNodes)
                {
                    foreach (XmlNode zNode in node.ChildNodes)
                    {
                        syncNodeVisible(zNode, dic);
                    }
                }
            }
        }
        #region 常用函数
        /// <summary>
        /// Returns the text of the node at path relative to the document element, or of the root
        /// itself for an empty or null path; a path that matches nothing throws because the null
        /// node is dereferenced.
        /// </summary>
        private string InnerText(XmlDocument doc, string path)
        {
            XmlNode node = string.IsNullOrEmpty(path) ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode(path);
            return node.InnerText;
        }
        /// <summary>
        /// An empty path means the root and attr defaults to Value. A path that matches nothing
        /// returns null, and a matched element without the attribute returns an empty string, so
        /// callers comparing with 是 treat both as not 是.
        /// </summary>
        private string Value(XmlDocument doc, string path, string attr = "Value")
        {
            XmlNode node = string.IsNullOrEmpty(path) ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode(path);
            return Value(node, attr);
        }
        private string Value(XmlNode node, string attr = "Value")
        {
            XmlElement mNode = node as XmlElement;
            // The as-cast turns a null or non-element node into null, which the ?. operator passes
            // through as a null result.
            return mNode?.GetAttribute(attr);
        }

        /// <summary>
        /// Writer counterpart of Value: it locates the node the same way and sets attr to svalue,
        /// ignoring an unmatched path without error, so a project XML lacking a target node
        /// silently drops that field.
        /// </summary>
        private void SynValue(XmlDocument doc, string path, string svalue, string attr = "Value")
        {
            XmlNode node = string.IsNullOrEmpty(path) ? doc.DocumentElement : doc.DocumentElement.SelectSingleNode(path);
            SynValue(node, svalue, attr);
        }
        private void SynValue(XmlNode node, string svalue, string attr = "Value")
        {
            XmlElement mNode = node as XmlElement;
            mNode?.SetAttribute(attr, svalue);
        }
        /// <summary>
        /// Checks that src exists, throwing the same parse-failure message as IsSameFile when it
        /// does not, then calls FileHelper.Copy with true as its third argument.
        /// </summary>
        private void SynFile(string src, string dest)
        {
            if (!File.Exists(src))
            {
                throw new System.Exception("解析失败！格式损坏或缺少文件");
            }
            FileHelper.Copy(src, dest, true);
        }

        /// <summary>
        /// Compares two files by the MD5 hash strings FileHelper computes; a missing src throws,
        /// while a missing dest returns false without hashing.
        /// </summary>
        private bool IsSameFile(string src, string dest)
        {
            if (!File.Exists(src))
            {
                throw new System.Exception("解析失败！格式损坏或缺少文件");
            }
            if (!File.Exists(dest))
            {
                return false;
            }
            return FileHelper.GetMD5HashFromFile(src) == FileHelper.GetMD5HashFromFile(dest);
        }
        #endregion
        /// <summary>
        /// Overload for callers that do not need the multi-section flag; the flag is discarded.
        /// </summary>
        public List<BidSection> PreGetBidSections()
        {
            bool isMulBiderSection = false;
            return PreGetBidSections(ref isMulBiderSection);
        }
    }
}
