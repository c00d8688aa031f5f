/*
 * A navigation-tree node that stands for one bill-of-quantities or general-description document,
 * stored as named values at a path through the DataModel base. The Content getter builds a BQEmpty
 * placeholder and recomputes import state on every read. ImportCommand picks its route by Title.
 * Bill titles take a PDF, a Word file or an XML bill. An XML bill goes through ImportHelper, the
 * configured ItemChecks, InitMoney amount setup and ConvertToPDF, and only then are the 是否导入 and
 * Validated flags set and the weakly held parent's ErrorCount reset. DeleteFile retries deleting
 * documents that a viewer may still hold open.
 */
using DALMELIO.BQItem;
using DALMELIO.BQItem.Generate;
using DALMELIO.Core;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Contorls;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.BQItem.WorkPad
{
    /// <summary>
    /// Each node keeps its child nodes in Items and holds its parent only through a WeakReference,
    /// so a node never keeps its parent model alive.
    /// </summary>
    public class NavBar : DataModel
    {
        /// <summary>
        /// Holds the result of the last ConvertToPDF.Run inside the import callbacks; an exception
        /// from Run stores false here.
        /// </summary>
        public bool IsImportSuccess;
        /// <summary>
        /// Cached view for this node; it stays null until first read or until an import assigns a
        /// document viewer.
        /// </summary>
        private UserControl _content;
        /// <summary>
        /// Backing field passed to SetProperty by the CanImport setter; the getter reads the stored
        /// "CanImport" value instead.
        /// </summary>
        private bool _canImport;
        /// <summary>
        /// Parent model whose "ErrorCount" is set to 0 after a successful import, only while the
        /// target is still alive.
        /// </summary>
        private WeakReference _parent;
        public string Title { get; set; }
        /// <summary>
        /// Reading Content also refreshes isEmpty and CanImport. For example, Title "招标清单" with no
        /// content yet creates a BQEmpty, so isEmpty becomes true and CanImport false. A title
        /// without "清单" leaves _content null, which falls into the else branch and makes CanImport
        /// true.
        /// </summary>
        public UserControl Content
        {
            get
            {
                if (this._content == null)
                {
                    if (Title.Contains("清单"))
                    {
                        this._content = new BQEmpty();
                        isEmpty = true;
                        CanImport = false;
                    }
                }
                // This check runs on every read, not only at creation, so assigning a real viewer
                // through the setter flips the node to importable on the next read.
                if (this._content != null && this._content is BQEmpty)
                {
                    isEmpty = true;
                    CanImport = false;
                }
                else
                {
                    isEmpty = false;
                    CanImport = true;
                }
                string path = FilePath;
                return this._content;
            }
            set
            {
                // SetProperty raises the "Content" change notification so the bound view swaps to
                // the new document.
                this.SetProperty(ref this._content, value, "Content");
            }
        }
        /// <summary>
        /// An empty node never reports importable, whatever "CanImport" value is stored.
        /// </summary>
        public bool CanImport
        {
            get
            {
                return isEmpty ? false : this.GetValueAsBoolean("CanImport", "CanImport");
            }
            set { this.SetProperty(ref this._canImport, value, "CanImport"); }
        }
        /// <summary>
        /// Path relative to the solution's WordDir, as every import step combines it with WordDir
        /// before touching the file.
        /// </summary>
        public string FilePath
        {
            get { return this.GetValueAsString("FilePath"); }
            set { this.SetValue("FilePath", value, false); }
        }
        public object Props { get; set; }
        /// <summary>
        /// Child nodes of this navigation entry; the constructor sets it to an empty collection.
        /// </summary>
        public ObservableCollection<NavBar> Items { get; set; }
        //招标文件或者控制价文件变更情况下，是否显示刷新按钮
        public bool RefreshVisible
        {
            get
            {
                bool r = this.GetValueAsBoolean("IsShowRefreshinfo");
                string s = this.GetValueAsString("项目名称_BAK");
                string e = this.GetValueAsString("项目名称", "RefreshVisible");
                bool m = !s.Equals(e);
                return r && m;
            }

        }

        /// <summary>
        /// Caption for the re-import action: the fixed prefix followed by this node's NodeName.
        /// </summary>
        public string ImportTitle
        {
            get
            {
                return "重新导入" + NodeName;
            }
        }

        /// <summary>
        /// Hint text made of the fixed prefix plus the stored "Ext" value, the same value
        /// ImportCommand uses as the dialog filter.
        /// </summary>
        public string ImportFileExt
        {
            get
            {
                string intro = "支持导入文件格式：";
                var ext = GetValueAsString("Ext");
                return intro + ext;
            }
        }

        /// <summary>
        ///  加载清单文件时初始化分总金额节点
        /// </summary>
        private void InitMoney(XmlDocument doc, XmlNode configNode)
        {
            //金额计算的结果路径，（最终的结果路径	）
            string resultTotalAmountC = configNode.GetValue("nodePath");

            // SavePath names the DataModel location that receives the computed amount under its
            // "Value" entry.
            string savePath = configNode.GetValue("SavePath");

            // Stays empty when the node at nodePath or the named attribute is missing, so an empty
            // string is then stored as the amount.
            string catchValue = string.Empty;
            // When ValueAttribute_Expr is present, it wins over ValueAttribute, and the selected
            // node goes through Calucate with that expression.
            if (configNode.Attributes["ValueAttribute_Expr"] != null)
            {
                //取值的路径
                catchValue = Calucate(doc.SelectSingleNode(resultTotalAmountC), configNode.GetValue("ValueAttribute_Expr"));
            }
            else if (doc.SelectSingleNode(resultTotalAmountC) != null
                && doc.SelectSingleNode(resultTotalAmountC).Attributes[configNode.GetValue("ValueAttribute")] != null)
            {
                // Direct read. For example, if nodePath selects a node whose attribute named by
                // ValueAttribute holds "1200.50", then "1200.50" is stored.
                catchValue = doc.SelectSingleNode(resultTotalAmountC).Attributes[configNode.GetValue("ValueAttribute")].Value;
            }

            // A new DataModel at savePath writes the value back into the shared project data, not
            // into this node.
            DataModel data = new DataModel(savePath);
            data.SetValue("Value", catchValue);
        }

        /// <summary>
        /// Starts true and is recomputed on every Content read; CanImport is forced to false while
        /// it is set.
        /// </summary>
        private bool isEmpty = true;

        /// <summary>
        /// Each read returns a new RelayCommand whose can-execute delegate always returns true. The
        /// Title decides which branch runs, and titles not listed below do nothing.
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                return new RelayCommand((sender) =>
                {
                    switch (Title)
                    {
                        // All four bill titles share the import path below.
                        case "招标清单":
                        case "投标清单":
                        case "工程量清单":
                        case "控制价清单":
                            // Base name of the current file, reused to name the imported XML and
                            // the default comparison file.
                            string fileName = Path.GetFileNameWithoutExtension(FilePath);
                            // A control-price bill may only be imported after its matching tender
                            // bill has been imported.
                            if (Title.Equals("控制价清单"))
                            {
                                string bidFileName = string.Empty;
                                string controlFileName = string.Empty;

                                // When the 控制价 node carries a Name, the matching tender entry is
                                // found by name. Otherwise the single 清单/招标/招标清单 flag is checked.
                                if (new DataModel("清单/控制价").Node.Attributes["Name"] != null)
                                {
                                    bidFileName = new DataModel("清单/控制价").GetValue("Name").ToSafeString();
                                    // Drops the last five characters of the name. For example,
                                    // "某项目控制价清单" becomes "某项目", and the lookup then asks for a 招标
                                    // node named "某项目工程量清单".
                                    controlFileName = bidFileName.Remove(bidFileName.Length - 5, 5);

                                    if (controlFileName != null && new DataModel("清单/招标").Node.Attributes["Name"]!=null)
                                    {

                                        // The null-conditional operator makes the comparison false
                                        // when no tender node has that name, so the import then
                                        // goes ahead. Only a found entry whose 是否导入 is "False"
                                        // blocks it.
                                        if (
                                            new DataModel("清单").Node.SelectSingleNode("招标[@Name='" + controlFileName + "工程量清单']")
                                            ?.SelectSingleNode("招标清单").GetValue("是否导入") == "False"


                                            )
                                        {
                                            MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // Fallback when the control-price node has no Name: the single
                                    // tender bill entry must already be marked as imported.
                                    if (new DataModel("清单/招标/招标清单").GetValue("是否导入").Equals("False"))
                                    {

                                        MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                        return;

                                    }
                                }
                            }

                            // Default filter for bill files. A non-empty stored "Ext" replaces the
                            // pattern part after "|", so it must be in filter-pattern form such as
                            // "*.xml".
                            OpenFileDialog dialog = new OpenFileDialog();
                            dialog.Filter = "清单文件|*.xml;*.zbs;*.tbs;*.kzj";//过滤文件类型
                            var filter = GetValueAsString("Ext");
                            if (!string.IsNullOrEmpty(filter))
                            {
                                dialog.Filter = "清单文件" + "|" + filter;
                            }
                            if (dialog.ShowDialog() == true)
                            {
                                //获取选择的文件名--包括路径

                                //先关闭、删除原文件，转换失败时原文件文件不可用
                                string newCopyFilePath = dialog.FileName;
                                // Target PDF inside WordDir. For example, FilePath "清单/招标/x.xml"
                                // becomes WordDir\清单\招标\x.PDF.
                                string currPDFFilePath = Path.Combine(SlnService.CurrentSln.WordDir, FilePath);


                                currPDFFilePath = currPDFFilePath.Replace(Path.GetExtension(currPDFFilePath), ".PDF");



                                // Upper-casing makes the extension test case-insensitive. PDF is
                                // copied, DOC/DOCX is converted, and any other extension is
                                // treated as a bill to import.
                                string ext = Path.GetExtension(newCopyFilePath).ToUpper();
                                if (ext.Equals(".PDF"))
                                {
                                    //先关闭、删除原文件,再进行文件复制

                                    //直接删除的话由于上次加载的文档被占用，会删除不成功

                                    DocumentHelper.CloseFile(currPDFFilePath, DocType.Pdf);
                                    // The viewer is closed first because a loaded document locks
                                    // its file. DeleteFile then retries briefly and treats a
                                    // missing file as done.
                                    DeleteFile(0, false, currPDFFilePath);

                                    // Copy without overwrite relies on the delete above having
                                    // removed the old PDF.
                                    File.Copy(newCopyFilePath, currPDFFilePath);


                                    // Assigning a viewer makes the node non-empty, so CanImport
                                    // turns true on the next Content read.
                                    Content = DocumentHelper.OpenFile(currPDFFilePath, true, null, false, "null");

                                    // The stored extension is switched to .PDF so later reads of
                                    // FilePath point at the copied document.
                                    this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                                    this.SetValue("是否导入", true);

                                    this.SetValue("Validated", true);
                                    // A manually supplied PDF counts as validated, so the parent's
                                    // error count is cleared.
                                    if (_parent.Target != null)
                                    {
                                        (_parent.Target as DALMELIO.Core.ViewModels.DataModel).SetValue("ErrorCount", 0, true);
                                    }

                                }
                                else if (ext.Equals(".DOC") || ext.Equals(".DOCX"))
                                {
                                    //先关闭、删除原文件,再进行文件另存

                                    //直接删除的话由于上次加载的文档被占用，会删除不成功

                                    DocumentHelper.CloseFile(currPDFFilePath, DocType.Pdf);
                                    DeleteFile(0, false, currPDFFilePath);

                                    // Converts the Word file into the target PDF, then closes the
                                    // Word source that SaveAs opened.
                                    DocumentHelper.SaveAs(newCopyFilePath, currPDFFilePath, DocType.Doc);
                                    DocumentHelper.CloseFile(newCopyFilePath);

                                    Content = DocumentHelper.OpenFile(currPDFFilePath, true, null, false, "null");

                                    this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                                    this.SetValue("是否导入", true);

                                    this.SetValue("Validated", true);
                                    if (_parent.Target != null)
                                    {
                                        (_parent.Target as DALMELIO.Core.ViewModels.DataModel).SetValue("ErrorCount", 0, true);
                                    }
                                }
                                else
                                {

                                    // XML route: close the current document, then import into
                                    // WordDir\清单\<parent node name>\<fileName>.xml using the
                                    // parent's configuration.
                                    DocumentHelper.CloseFile(Path.Combine(SlnService.CurrentSln.WordDir, FilePath));
                                    string destFile = Path.Combine(SlnService.CurrentSln.WordDir, "清单", Node.ParentNode.Name, fileName + ".xml");
                                    string saveFile = ImportHelper.Import(dialog.FileName, destFile, new DataModel("清单/" + Node.ParentNode.Name));
                                    string checkFile = "";
                                        // An optional CheckPath on this node names the comparison
                                        // file; when absent, it is chosen per check below.
                                        if (Node.Attributes["CheckPath"] != null)
                                    {
                                        checkFile = Path.Combine(SlnService.CurrentSln.WordDir, Node.GetValue("CheckPath"));
                                    }

                                    #region 数据校验
                                    // Validation state: errorList gathers failure messages, dtable
                                    // gathers detail tables, and bAgree changes only through the
                                    // IsAgreement check.
                                    string errorStr = string.Empty;
                                    List<string> errorList = new List<string>();
                                    DataTable dataTable = null;
                                    bool bValidate = true;
                                    bool bAgree = true;

                                    // If the import produced no file, nothing further happens and
                                    // the flags keep their old values.
                                    if (File.Exists(saveFile))
                                    {
                                        //导入文件校验完成之前不显示导入成功icon
                                        this.SetValue("是否导入", false);
                                        this.SetValue("Validated", false);

                                        //签章文档处理
                                        string FilePathNeedDelete = Path.Combine(SlnService.CurrentSln.WordDir, this.GetValueAsString("FilePath"), fileName + ".pdf");


                                        // The imported file's 建设项目/@项目名称 must equal the stored
                                        // project name; otherwise the user is told and the import
                                        // stops with both flags false.
                                        string projectName = this.GetValueAsString("项目名称");
                                        XmlDocument xmlCheck = new XmlDocument();
                                        xmlCheck.Load(saveFile);
                                        if (projectName != (xmlCheck.SelectSingleNode("建设项目").GetValue("项目名称")))
                                        {
                                            System.Windows.MessageBox.Show("导入清单的项目名称与基本信息中不一致，请修改一致后重新导入！", "温馨提示");
                                            return;
                                        }

                                        // At least one 软件信息表明细 row must have a non-empty 锁实名单位.
                                        // Otherwise a message, worded differently for bid
                                        // solutions, is shown and the import stops.
                                        bool isSetSN = false;
                                        foreach (XmlNode x in xmlCheck.SelectNodes("建设项目/软件信息表/软件信息表明细"))
                                        {
                                            string hasNse = x.GetValue("锁实名单位");

                                            if (!string.IsNullOrEmpty(hasNse))
                                            {
                                                isSetSN = true;
                                                break;
                                            }
                                        }
                                        if (!isSetSN)
                                        {
                                            if (SlnService.SlnType == SlnEnum.Bid)
                                            {
                                                System.Windows.MessageBox.Show("您好，该投标文件未检测到加密锁实名制信息，不符合《陕西省工程建设电子评标数据交换标准V4.1》，详询 13000000000.", "温馨提示");
                                                return;
                                            }
                                            else
                                            {
                                                System.Windows.MessageBox.Show("您好，该文件未检测到加密锁实名制信息，不符合《陕西省工程建设电子评标数据交换标准V4.1》，详询 13000000000.", "温馨提示");
                                                return;
                                            }
                                        }

                                        errorList.Clear();
                                        List<DataTable> dtable = new List<DataTable>();
                                        // Each child of ItemChecks is one check; its Type
                                        // attribute picks the helper, and unknown types leave
                                        // bValidate true.
                                        if (Node.SelectSingleNode("ItemChecks")!=null)
                                        {


                                            foreach (XmlNode nodeCheck in Node.SelectSingleNode("ItemChecks").ChildNodes)
                                            {
                                                #region 校验
                                                // Per-check reset so one check's result or table
                                                // does not leak into the next.
                                                bValidate = true;
                                                errorStr = string.Empty;
                                                dataTable = new DataTable("NullOrEmpty");
                                                // Builds the detail table as 错误信息, 所在单位工程名称, one
                                                // column per distinct non-empty name, then 错误类型
                                                // last. For example, "长度|密度||长度" adds only 长度 and
                                                // 密度.
                                                if (nodeCheck.Attributes["CheckAttribute"] != null)
                                                {
                                                    string[] CheckAttr = nodeCheck.GetValue("CheckAttribute").ToSafeString().Split('|');
                                                    dataTable.Columns.Clear();
                                                    DataColumn dataColumnErrorInfo = new DataColumn("错误信息", Type.GetType("System.String"));
                                                    DataColumn dataColumnDrawNumber = new DataColumn("所在单位工程名称", Type.GetType("System.String"));
                                                    DataColumn dataColumnErrorType = new DataColumn("错误类型", Type.GetType("System.String"));

                                                    dataTable.Columns.Add(dataColumnErrorInfo);
                                                    dataTable.Columns.Add(dataColumnDrawNumber);

                                                    DataColumn myDataColumn = null;
                                                    for (int i = 0; i < CheckAttr.Length; i++)
                                                    {
                                                        myDataColumn = new DataColumn(CheckAttr[i], Type.GetType("System.String"));
                                                        if (!dataTable.Columns.Contains(CheckAttr[i]) && !string.IsNullOrEmpty(CheckAttr[i]))
                                                        {
                                                            dataTable.Columns.Add(myDataColumn);
                                                        }
                                                    }
                                                    dataTable.Columns.Add(dataColumnErrorType);
                                                }
                                                // The comparison file is resolved once, at the first
                                                // check, and reused by later checks. Tender
                                                // solutions use the saved path with "控制价" replaced
                                                // by "招标"; other solutions use
                                                // TempDir\招标书\GEFile\<fileName>.xml.
                                                if (string.IsNullOrEmpty(checkFile))
                                                {
                                                    //未配置校验文件路径时，按照方案类型取对应的比对文件
                                                    checkFile = SlnService.SlnType == SlnEnum.Tender ? saveFile.Replace("控制价", "招标") : Path.Combine(SlnService.CurrentSln.TempDir, "招标书", "GEFile", fileName + ".xml");
                                                }
                                                switch (nodeCheck.GetValue("Type"))
                                                {
                                                    case "CheckXSDInterface":
                                                        // Schema-style check of the saved file against the
                                                        // configuration at 清单/<parent>/<NodeName>.
                                                        bValidate = ImportHelper.Check(saveFile, new DataModel("清单/" + Node.ParentNode.Name + @"/" + NodeName), ref errorStr);
                                                        break;
                                                    case "CheckMainQuantityCount":
                                                        // Min and Max are parsed as integers from the
                                                        // check's attributes and passed as bounds to the
                                                        // count check.
                                                        bValidate = XmlHelper.CheckMainQutityCount(saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckAttribute"), nodeCheck.GetValue("Value"), int.Parse(nodeCheck.GetValue("Min")), int.Parse(nodeCheck.GetValue("Max")), ref errorStr);
                                                        break;
                                                    case "IsNullOrEmpty":
                                                        bValidate = XmlHelper.CheckIsNullOrEmpty(saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckAttribute"), ref dataTable, ref errorStr);
                                                        break;
                                                    case "IsMatchItem":
                                                        // Replaces the prepared table with a fresh one, so
                                                        // the columns built above are not used here; the
                                                        // helper fills the new table through ref.
                                                        dataTable = new DataTable("NullOrEmpty");
                                                        string checkType = string.Empty;
                                                        // CheckType defaults to "All" and ExtraCondition to
                                                        // an empty string when the attributes are absent.
                                                        if (nodeCheck.Attributes["CheckType"] != null)
                                                        {
                                                            checkType = nodeCheck.GetValue("CheckType");
                                                        }
                                                        else
                                                        {
                                                            checkType = "All";
                                                        }
                                                        string extraCondition = string.Empty;
                                                        if (nodeCheck.Attributes["ExtraCondition"] != null)
                                                        {
                                                            extraCondition = nodeCheck.GetValue("ExtraCondition");
                                                        }
                                                        else
                                                        {
                                                            extraCondition = "";
                                                        }
                                                        bValidate = XmlHelper.CheckFiveUnifiedIsMatchItem(checkFile, saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckBlock"), nodeCheck.GetValue("CheckBlockPrimaryKey"), nodeCheck.GetValue("CheckNodePrimaryKey"), nodeCheck.GetValue("CheckAttribute"), checkType, extraCondition, ref dataTable, ref errorStr);
                                                        break;
                                                    case "IsAgreement":
                                                        // The only check that also sets bAgree, and so the
                                                        // only one that can lead to the continue-anyway
                                                        // prompt below.
                                                        bValidate = bAgree = XmlHelper.CheckProjectInfo(nodeCheck.GetValue("DataPath"), nodeCheck.GetValue("MatchDataPath"), saveFile, ref errorStr);
                                                        break;
                                                    case "IsTheStructureConsistent":
                                                        bValidate = XmlHelper.CheckTheStructureConsistent(checkFile, saveFile, nodeCheck.GetValue("MainNodeName"), nodeCheck.GetValue("CheckNodes"), nodeCheck.GetValue("CheckAttributes"), ref errorStr);
                                                        break;
                                                    case "IsKeyRepeat":
                                                        bValidate = XmlHelper.CheckKeyRepeat(checkFile, saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckAttribute"), ref errorStr);
                                                        break;
                                                    case "CheckPrimaryKeyIsRepeat":
                                                        // A fresh table again, filled by the duplicate-key
                                                        // helper through its ref parameter.
                                                        dataTable = new DataTable("NullOrEmpty");
                                                        bValidate = XmlHelper.CheckPrimaryKeyIsRepeat(saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckBlock"), nodeCheck.GetValue("CheckBlockPrimaryKey"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckAttribute"), ref errorStr, ref dataTable);
                                                        break;
                                                    case "IsNegative":
                                                        bValidate = XmlHelper.CheckNegative(saveFile, nodeCheck.GetValue("CheckPath"), nodeCheck.GetValue("CheckNodeName"), nodeCheck.GetValue("CheckAttribute"), nodeCheck.GetValue("Check0"), ref errorStr);
                                                        break;
                                                }

                                                // Any table with rows is kept for the error dialog,
                                                // even when its check passed.
                                                if (dataTable != null && dataTable.Rows.Count > 0) { dtable.Add(dataTable); }
                                                //errorStr错误数据中，第一个|之前为错误信息显示文字，第一个|之后为全部错误数据（DisPlayName）拼接，如长度|密度|强度|厚度|其他特征
                                                if (!bValidate && !string.IsNullOrEmpty(errorStr))
                                                {
                                                    errorList.Add(errorStr);

                                                    if (nodeCheck.GetValue("ErrorType") == "Error")
                                                    {
                                                        MessageShow ms = new MessageShow(errorList, dtable);
                                                        ms.ShowDialog();
                                                        return;
                                                    }
                                                }
                                                #endregion
                                            }
                                        }

                                        // Exactly one message with a failed agreement check asks
                                        // whether to continue, showing the text before the first
                                        // "|". On yes, the same finishing steps as the clean path
                                        // run. With no errors the finish runs directly; any other
                                        // case shows the error dialog.
                                        if (!bAgree && errorList.Count == 1)
                                        {
                                            MessageInfo.Question("温馨提示：" + errorList[0].Split('|')[0] + " 是否继续导入？",
                                                () =>
                                                {
                                                    // The finish is queued on the UI dispatcher, so the
                                                    // code after this if-chain, including the
                                                    // RefreshVisible notification, runs before it.
                                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                    {
                                                        // Bid solutions importing 投标清单 use the 投标 amount
                                                        // configuration. Tender solutions use the 控制价 or 招标
                                                        // one. Each child configuration node goes to
                                                        // InitMoney with the saved XML; other cases skip
                                                        // amount setup.
                                                        if (SlnService.SlnType == SlnEnum.Bid && Title == "投标清单")
                                                        {//投标 金额计算
                                                            XmlDocument doc = new XmlDocument();
                                                            doc.Load(saveFile);
                                                            if (new DataModel(@"清单/投标/投标清单/金额计算").Node != null)
                                                            foreach (XmlNode configNode in new DataModel(@"清单/投标/投标清单/金额计算").Node.ChildNodes)
                                                            {
                                                                InitMoney(doc, configNode);
                                                            }
                                                        } else if (SlnService.SlnType == SlnEnum.Tender)
                                                        {
                                                            //招标 金额计算
                                                            DataModel dm = null;
                                                            if (Title.Equals("控制价清单"))
                                                            {//招标/控制价清单时，其他金额计算
                                                                dm = new DataModel(@"清单/控制价/控制价清单/金额计算");

                                                            }
                                                            else
                                                            {
                                                                dm = new DataModel(@"清单/招标/招标清单/金额计算");
                                                            }

                                                            if (dm.Node!=null)
                                                            {
                                                                XmlDocument doc = new XmlDocument();
                                                                doc.Load(saveFile);
                                                                foreach (XmlNode configNode in dm.Node.ChildNodes)
                                                                {
                                                                    InitMoney(doc, configNode);
                                                                }
                                                            }
                                                        }
                                                        //进行数据转换
                                                        try
                                                        {
                                                            // Conversion failure or an exception leaves 是否导入 and
                                                            // Validated false, closes the document and reports
                                                            // the failure.
                                                            IsImportSuccess = ConvertToPDF.Run(saveFile, FilePath, this);
                                                        }
                                                        catch (Exception)
                                                        {
                                                            IsImportSuccess = false;
                                                        }
                                                        if (!IsImportSuccess)
                                                        {
                                                            DocumentHelper.CloseFile(Path.Combine(SlnService.CurrentSln.WordDir, FilePath));
                                                            MessageInfo.Fail("文件转换失败，请检查文件是否正确");
                                                            return;
                                                        }
                                                        // Storing the current project name as the backup
                                                        // makes RefreshVisible false until the name changes
                                                        // again.
                                                        SetValue("项目名称_BAK", projectName);
                                                        SetValue("是否导入", true);

                                                        SetValue("Validated", true);
                                                        if (_parent.Target != null)
                                                        {
                                                            (_parent.Target as DALMELIO.Core.ViewModels.DataModel).SetValue("ErrorCount", 0, true);
                                                        }
                                                        // Records as "True" or "False" whether the solution
                                                        // is an answer file at the time of this import.
                                                        if (DALMELIO.Core.GEB7ServiceManager.SlnService.IsAnswerFile)
                                                        {
                                                            SetValue("答疑是否重新导入", bool.TrueString);
                                                        }
                                                        else
                                                        {
                                                            SetValue("答疑是否重新导入", bool.FalseString);
                                                        }
                                                        //签章处理
                                                        FilePathNeedDelete = this.GetValueAsString("FilePath");
                                                        FilePathNeedDelete = Path.Combine(SlnService.CurrentSln.WordDir, FilePathNeedDelete);
                                                        if (File.Exists(FilePathNeedDelete))
                                                        {
                                                            DocumentHelper.CloseFile(Path.Combine(SlnService.CurrentSln.WordDir, FilePath));
                                                            Content = DocumentHelper.OpenFile(FilePathNeedDelete, true, true);
                                                        }
                                                    }));
                                                },
                                                null);
                                        }
                                        else if (bAgree && errorList.Count == 0)
                                        {
                                            // Clean path: no failed checks were recorded and the
                                            // agreement check did not fail.
                                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (SlnService.SlnType == SlnEnum.Bid && Title == "投标清单")
                                                {//投标 金额计算
                                                    XmlDocument doc = new XmlDocument();
                                                    doc.Load(saveFile);
                                                    if (new DataModel(@"清单/投标/投标清单/金额计算").Node != null)
                                                    {
                                                        foreach (XmlNode configNode in new DataModel(@"清单/投标/投标清单/金额计算").Node.ChildNodes)
                                                        {
                                                            InitMoney(doc, configNode);
                                                        }
                                                    }

                                                }
                                                else if (SlnService.SlnType == SlnEnum.Tender)
                                                {
                                                    //招标 金额计算
                                                    DataModel dm = null;
                                                    if (Title.Equals("控制价清单"))
                                                    {//招标/控制价清单时，其他金额计算
                                                        dm = new DataModel(@"清单/控制价/控制价清单/金额计算");

                                                    }
                                                    else
                                                    {
                                                        dm = new DataModel(@"清单/招标/招标清单/金额计算");
                                                    }

                                                    if (dm.Node != null)
                                                    {
                                                        XmlDocument doc = new XmlDocument();
                                                        doc.Load(saveFile);
                                                        foreach (XmlNode configNode in dm.Node.ChildNodes)
                                                        {
                                                            InitMoney(doc, configNode);
                                                        }
                                                    }
                                                }
                                                //进行数据转换
                                                try
                                                {
                                                    // Same conversion step as in the prompt path; a
                                                    // thrown exception counts as failure.
                                                    IsImportSuccess = ConvertToPDF.Run(saveFile, FilePath, this);
                                                }
                                                catch (Exception)
                                                {
                                                    IsImportSuccess = false;
                                                }


                                                if (!IsImportSuccess)
                                                {
                                                    DocumentHelper.CloseFile(Path.Combine(SlnService.CurrentSln.WordDir, FilePath));
                                                    MessageInfo.Fail("文件转换失败，请检查文件是否正确");
                                                    return;
                                                }

                                                // Unlike the prompt path, Validated and the parent's
                                                // ErrorCount are set below only when the converted
                                                // file exists.
                                                SetValue("项目名称_BAK", projectName);
                                                SetValue("是否导入", true);
                                                if (DALMELIO.Core.GEB7ServiceManager.SlnService.IsAnswerFile)
                                                {
                                                    SetValue("答疑是否重新导入", bool.TrueString);
                                                }
                                                else
                                                {
                                                    SetValue("答疑是否重新导入", bool.FalseString);
                                                }
                                                //签章处理
                                                FilePathNeedDelete = this.GetValueAsString("FilePath");
                                                FilePathNeedDelete = Path.Combine(SlnService.CurrentSln.WordDir, FilePathNeedDelete);
                                                if (File.Exists(FilePathNeedDelete))
                                                {
                                                    DocumentHelper.CloseFile(Path.Combine(SlnService.CurrentSln.WordDir, FilePath));
                                                    Content = DocumentHelper.OpenFile(FilePathNeedDelete, true, true);

                                                    SetValue("Validated", true);
                                                    if (_parent.Target != null)
                                                    {
                                                        (_parent.Target as DALMELIO.Core.ViewModels.DataModel).SetValue("ErrorCount", 0, true);
                                                    }
                                                }
                                            }));
                                        }
                                        else
                                        {
                                            // Remaining failures: show every message and table,
                                            // then stop with both flags still false.
                                            MessageShow ms = new MessageShow(errorList, dtable);
                                            ms.ShowDialog();
                                            return;
                                        }

                                        // Tells bindings to re-read RefreshVisible, since the
                                        // stored names it compares may have changed.
                                        OnPropertyChanged("RefreshVisible");
                                    }
                                    #endregion
                                }

                            }
                            break;
                        // General description: replace the stored document with a PDF, either
                        // copied or converted from Word.
                        case "总说明":
                            OpenFileDialog dialog2 = new OpenFileDialog();
                            dialog2.Filter = "总说明文件|*.pdf;*.doc;*.docx";//过滤文件类型
                            if (dialog2.ShowDialog() == true)
                            {
                                //获取选择的文件名--包括路径
                                FilePath = this.GetValue("FilePath").ToSafeString();
                                string newCopyFilePath = dialog2.FileName;
                                string currPDFFilePath = Path.Combine(SlnService.CurrentSln.WordDir, FilePath);

                                //先关闭、删除原文件,再进行文件另存

                                //直接删除的话由于上次加载的文档被占用，会删除不成功
                                DocumentHelper.CloseFile(currPDFFilePath, DocType.Pdf);

                                // The existing file is closed and removed before the new one is
                                // written, using the same retrying delete.
                                DeleteFile(0, false, currPDFFilePath);

                                string ext1 = Path.GetExtension(newCopyFilePath).ToUpper();
                                // Output keeps the stored path with the extension switched to
                                // .PDF; copying overwrites if the delete did not succeed.
                                string outFilePath = currPDFFilePath.Replace(Path.GetExtension(currPDFFilePath), ".PDF");
                                if (ext1.Equals(".PDF"))
                                {
                                    File.Copy(dialog2.FileName, outFilePath, true);
                                }
                                else
                                {
                                    // Non-PDF choices are limited by the dialog filter to .doc and
                                    // .docx, which SaveAs converts to PDF.
                                    DocumentHelper.SaveAs(newCopyFilePath, outFilePath, DocType.Doc); //from a doc file to pdf
                                }
                                //关闭申请保存的文件
                                DocumentHelper.CloseFile(newCopyFilePath);
                                // The new PDF becomes the node's content, making it importable on
                                // the next Content read.
                                Content = DocumentHelper.OpenFile(outFilePath, true, null, false, "null");

                                this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                                this.SetValue("是否导入", true);

                                // The document was replaced, so the stored 签章/文件是否已转换 flag is set
                                // back to "False".
                                new DataModel("签章/文件是否已转换").SetValue("Value", "False");
                            }
                            break;
                        default:
                            break;
                    }

                }, () => { return true; });
            }
        }

        /// <summary>
        /// The path binds this node to its stored values, and the parent is held weakly for the
        /// ErrorCount reset after imports.
        /// </summary>
        public NavBar(string path, WeakReference parent)
            : base(path)
        {

            this.Items = new ObservableCollection<NavBar>();
            this._parent = parent;

        }

        //删除文件异常回调操作逻辑
        private void DeleteFile(int excuteCount, bool isSuccess, string deleteFile)
        {


            // Called with 0, this makes up to nine attempts, each after an 80 ms pause. The count
            // goes 1 to 9, and the call made with 9 returns at once. A missing file counts as
            // success. If every attempt fails, it returns without throwing.
            if (excuteCount > 8 || isSuccess)
            {
                return;
            }

            excuteCount += 1;

            try
            {
                Thread.Sleep(80);

                if (File.Exists(deleteFile))
                {
                    File.Delete(deleteFile);
                }
                isSuccess = true;

            }
            catch (Exception ex)
            {

                // Retries before logging, so failures are logged from the last attempt back to the
                // first, one entry per failed attempt.
                DeleteFile(excuteCount, isSuccess, deleteFile);

                DALMELIO.Core.GEB7Logger.Error("BQItem_NavBar_DeleteFile:" + ex.Message);

            }

        }


    }
}
