/*
 * Runs one entry of a navigation tree of bill-of-quantities documents. Each NavBar reads and
 * writes values on a DataModel node given by path, keeps child entries in Items and reaches its
 * parent only through a weak reference. ImportCommand does the main work: it picks a file, copies
 * or saves PDF and Word files straight into the working document folder, and sends list files
 * through ImportHelper.Import, the ItemChecks rules configured on the node, InitMoney amount
 * filling and ConvertToPDF.Run. The outcome is written back as node values such as 是否导入, Validated
 * and 项目名称_BAK, plus the parent's ErrorCount, and the shown document is swapped through Content.
 * RefreshVisible depends on the 项目名称_BAK value that a successful list import stores.
 */
using DALMELIO.Core.Commanding;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.GEB7DB.GEBApp.Repository;
using DALMELIO.Core.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;
using DALMELIO.Core.Contorls;
using DALMELIO.Core.Controls.MessageBox;
using System.IO;
using DALMELIO.Core;
using DALMELIO.BQItem.Generate;
using DALMELIO.Core.Model;
using System.Windows.Controls;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Controls;
using DALMELIO.BQItem.Data;
using Microsoft.Win32;
using DALMELIO.BQItem.Generate.DocModel.Item;
using System.Data;
using DALMELIO.Core.Controls.Progress;

namespace DALMELIO.BQItem.WorkPad
{
    /// <summary>
    /// Values such as FilePath, Ext, CanImport, CheckPath and 是否导入 live on the model node behind
    /// the base DataModel, while Title, Content, Props and Items live only on this object.
    /// </summary>
    public class NavBar : DataModel
    {
        
        /// <summary>
        /// Set only by the two list-conversion paths in ImportCommand: true when ConvertToPDF.Run
        /// returns true, false when it returns false or throws. PDF, Word and 总说明 imports leave it
        /// unchanged.
        /// </summary>
        public bool IsImportSuccess = false;

        /// <summary>
        /// Every write to the parent's ErrorCount goes through _parent.Target with a
        /// null-conditional call, so it is skipped when the target is gone or is not a DataModel.
        /// </summary>
        public NavBar(string path, WeakReference parent)
            : base(path)
        {
            // Items starts empty, and nothing in this class adds to it.
            Items = new ObservableCollection<NavBar>();
            _parent = parent;
        }

        public string Title { get; set; }

        private UserControl _content;

        private WeakReference _parent;


       /// <summary>
       /// Starts true, so CanImport reports false until the Content getter has run at least once
       /// and found a control other than the BQEmpty placeholder.
       /// </summary>
       private bool isEmpty = true;

        public UserControl Content
        {
            // Title must be set before the first read, because Contains is called on it. For a
            // title containing 清单, the first read creates a BQEmpty placeholder and caches it in
            // _content.
            get
            {
                if (_content == null)
                {
                    if (this.Title.Contains("清单"))
                    {
                        _content = new BQEmpty();
                        isEmpty = true;
                        this.CanImport = false;
                    }
                }

                // Every read recomputes isEmpty and CanImport from the cached control. A null
                // control only reaches here when Title lacks 清单, and it then falls into the else
                // branch and counts as non-empty.
                if (_content!=null&& _content is BQEmpty)
                {
                    isEmpty = true;
                    this.CanImport = false;
                }
                else
                {
                    isEmpty = false;
                    this.CanImport = true;
                }

                var path = this.FilePath;

                return _content;
            }
            set
            {
                this.SetProperty(ref _content, value);
            }
        }

        private bool _canImport;
        /// <summary>
        /// The getter's result comes from isEmpty and the model's stored CanImport value. The
        /// _canImport field written by the setter is not read here.
        /// </summary>
        public bool CanImport
        {
            get
            {
                if (isEmpty) return false;
                return GetValueAsBoolean("CanImport");
            }
            set
            {
                this.SetProperty(ref _canImport, value);
            }
        }

        /// <summary>
        /// Holds a path relative to the current solution's WordDir, and every use in ImportCommand
        /// combines it with WordDir first. After a PDF, Word or 总说明 import its extension is
        /// rewritten to .PDF.
        /// </summary>
        public string FilePath
        {
            get { return this.GetValueAsString("FilePath"); }
            set { this.SetValue("FilePath", value); }
        }

        public object Props
        {
            get;
            set;
        }

        /// <summary>
        /// Child entries of this node in the navigation tree.
        /// </summary>
        public ObservableCollection<NavBar> Items { get; set; }


        /// <summary>
        /// 导入清单流程
        /// 1、弹窗，选择导入文件
        /// 2、判断文件格式是否正确
        /// 3、获取对应的校验项，进行校验
        /// 4、校验通过，转换生成文档并刷新显示
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property. Its can-execute
                // delegate always returns true, so the command never disables itself.
                return new RelayCommand(o =>
                {

                    var title = this.Title;

                    // Only these four list titles and 总说明 are handled. Any other title makes the
                    // command do nothing.
                    if (title == "招标清单" || title == "投标清单" || title == "工程量清单" || title == "控制价清单")
                    {

                        // name is taken from FilePath before any extension rewrite. It names both
                        // the XML written under 清单 and the fallback comparison file used by the
                        // checks.
                        var name = Path.GetFileNameWithoutExtension(this.FilePath);

                        //弹出选择导入文章格式弹出框
                        if (this.Title.Equals("控制价清单"))
                        {
                            string bidName = string.Empty;
                            string strBidName = string.Empty;
                            var controlpriceNode = new DataModel("清单/控制价").Node;
                            // A control-price list may only be imported after its tender list.
                            // When 清单/控制价 has a Name, its last five characters are swapped for
                            // 工程量清单 to find the matching tender node. For example, 一标段控制价清单
                            // becomes 一标段 and the lookup 招标[@Name='一标段工程量清单'].
                            if (controlpriceNode.Attributes["Name"] != null)
                            {
                                bidName = new DataModel("清单/控制价").GetValue("Name").ToSafeString();
                                // The Name must be at least five characters long, or Remove throws
                                // ArgumentOutOfRangeException.
                                strBidName = bidName.Remove(bidName.Length - 5, 5);
                                if (strBidName != null)
                                {

                                    // The per-name lookup runs only when 清单/招标 itself carries a
                                    // Name. Otherwise control-price import goes ahead without this
                                    // check.
                                    if (new DataModel("清单/招标").Node.Attributes["Name"] != null)
                                    {
                                        // If no tender node has that exact name, msg is null and
                                        // the check is skipped.
                                        string msg = new DataModel("清单").Node.SelectSingleNode("招标[@Name='" + strBidName + "工程量清单']")?.SelectSingleNode("招标清单").GetValue("是否导入");

                                        // Only the exact string False blocks the import, here and
                                        // in the fallback below. A missing or any other value lets
                                        // it continue.
                                        if ("False".Equals(msg))
                                        {
                                            MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                            return;
                                        }
                                    }

                                }
                            }
                            else
                            if (("False").Equals(new DataModel("清单/招标/招标清单").GetValue("是否导入")))
                            {
                                // Reached when 清单/控制价 has no Name. Then only the single 清单/招标/招标清单
                                // flag is consulted.
                                MessageInfo.ShowWarningInfo("请先导入工程量清单");
                                return;
                            }
                        }

                        OpenFileDialog openfiledialog = new OpenFileDialog();
                        // Default filter. It is used when the node has no Ext value.
                        openfiledialog.Filter = "清单文件|*.xml;*.zbs;*.tbs;*.kzj";

                        var validates = this.GetValueAsString("Ext");

                        // Ext replaces the pattern part after 清单文件|, so it must be a
                        // semicolon-separated pattern list such as *.xml;*.zbs. ImportFileExt
                        // shows the same value.
                        if (!string.IsNullOrEmpty(validates))
                        {
                             openfiledialog.Filter = "清单文件|" + validates;
                        }
                           
                        if (openfiledialog.ShowDialog() == true)
                        {
                            var file = openfiledialog.FileName;

                            // Target for PDF and Word imports. For FilePath 清单\招标\招标清单.docx this
                            // becomes WordDir\清单\招标\招标清单.PDF. Replace swaps every occurrence of
                            // the extension text in the full path, not only the suffix.
                            var localFile = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, this.FilePath);
                            localFile = localFile.Replace(System.IO.Path.GetExtension(localFile), ".PDF");

                            // Upper-cased so that .pdf, .Pdf and .PDF all take the same branch.
                            var fileExt = System.IO.Path.GetExtension(file).ToUpper();
                            if (fileExt.Equals(".PDF"))
                            {
                                // The shown PDF is closed before it is deleted and replaced.
                                // DeleteFile retries and never throws.
                                DocumentHelper.CloseFile(localFile, DocType.PDF);

                                DeleteFile(0, false, localFile);

                                // File.Copy without overwrite throws IOException if the target
                                // still exists, which happens only when every DeleteFile attempt
                                // failed.
                                File.Copy(file, localFile);

                                this.Content = DocumentHelper.OpenFile(localFile, true);

                                // Writes the .PDF extension into the stored FilePath so later
                                // reads, RefreshVisible and re-imports use the PDF. The same
                                // every-occurrence Replace applies.
                                this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));

                                this.SetValue("是否导入", true);

                                // PDF and Word imports skip all ItemChecks. They are marked
                                // imported and validated directly, and the parent's error count is
                                // reset to 0.
                                this.SetValue("Validated", true);
                                (_parent.Target as DataModel)?.SetValue("ErrorCount",0,true);
                            }
                            else if (fileExt.Equals(".DOC") || fileExt.Equals(".DOCX"))
                            {
                                //首先先关闭当前子窗口，
                                DocumentHelper.CloseFile(localFile, DocType.PDF);
                                DeleteFile(0, false, localFile);

                                // SaveAs writes the chosen Word file to the .PDF target path. The
                                // source document is then closed so it is not left open.
                                DocumentHelper.SaveAs(file, localFile, DocType.DOC);
                                DocumentHelper.CloseFile(file);

                                this.Content = DocumentHelper.OpenFile(localFile, true);

                                this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));

                                this.SetValue("是否导入", true);

                                this.SetValue("Validated", true);
                                (_parent.Target as DataModel)?.SetValue("ErrorCount", 0,true);
                            }
                            else
                            {
                                //导入清单文件才进行校验

                                DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));

                                // Output path for the imported list: WordDir\清单\<parent element
                                // name>\<name>.xml. For parent 招标 and FilePath 清单\招标\招标清单.docx
                                // this gives WordDir\清单\招标\招标清单.xml.
                                var finaFile = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", Node.ParentNode.Name, $"{name}.xml");


                                // Import receives the list's parent model and returns file1. All
                                // later checks, amount filling and conversion read file1, and
                                // validation goes on only if that file exists.
                                var file1 = ImportHelper.Import(file, finaFile, new DataModel($"清单/" + Node.ParentNode.Name));

                                var filePath = "";

                                // The type check runs on finaFile, not on file1. On failure the
                                // previously imported document is reopened if present, and 是否导入
                                // and Validated are left as they were.
                                if (!DocumentHelper.CheckFileType(finaFile))
                                {
                                    MessageInfo.ShowFailInfo("导入失败：文件格式不正确，请重新导入！");
                                    filePath = this.GetValueAsString("FilePath");
                                    filePath = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                    if (File.Exists(filePath))
                                    {
                                        DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                        this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                    }

                                    return;
                                }

                                var validatePath1 = "";

                                // A CheckPath attribute on the node fixes the comparison file.
                                // Without it, a fallback is chosen inside the rule loop.
                                if (this.Node.Attributes["CheckPath"] != null)
                                {
                                    validatePath1 = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir,
                                        this.Node.GetValue("CheckPath"));
                                }

                                
                                var message = string.Empty;

                                var lstError = new List<string>();

                                // dt carries each rule's detail rows, and resule is each rule's
                                // pass or fail result. isShowProject can only be cleared by an
                                // IsAgreement rule, and it selects the confirm-and-continue path
                                // after the loop.
                                DataTable dt = null;
                                var resule = true;
                                var isShowProject = true;


                                // When the import produced no file, the command ends silently: no
                                // message, no flag change, no refresh.
                                if (File.Exists(file1))
                                {
                                    filePath = this.GetValueAsString("FilePath");
                                    filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                    // Before any rule runs, 是否导入 and Validated mirror whether a
                                    // document already exists at FilePath. A rejected import
                                    // therefore keeps reporting the earlier document as imported.
                                    if (File.Exists(filePath))
                                    {
                                        this.SetValue("是否导入", true);

                                        this.SetValue("Validated", true);
                       
                                    }
                                    else
                                    {
                                        this.SetValue("是否导入", false);
                                        this.SetValue("Validated", false);
                                    }


                                    lstError.Clear();

                                    var tables = new List<DataTable>();
                                    // Each child of ItemChecks is one rule, run in document order.
                                    // Its Type picks the check and its other attributes are passed
                                    // through. A failing rule with a message is collected, and a
                                    // failing rule whose ErrorType is Error stops the loop at
                                    // once.
                                    if (this.Node.SelectSingleNode("ItemChecks") != null)
                                    {
                                        foreach (XmlNode child in this.Node.SelectSingleNode("ItemChecks").ChildNodes)
                                        {
                                            resule = true;
                                            message = string.Empty;
                                            // A fresh table is made for every rule. Only
                                            // IsNullOrEmpty, IsMatchItem and
                                            // CheckPrimaryKeyIsRepeat replace it through out dt.
                                            // The other types leave it without rows, so it is
                                            // never added to tables.
                                            dt = new DataTable("NullOrEmpty");
                                            if (child.Attributes["CheckAttribute"] != null)
                                            {
                                                // Columns are 错误信息 and 所在单位工程名称, then the listed
                                                // names, then 错误类型. CheckAttribute 编码|名称||编码 gives
                                                // 错误信息, 所在单位工程名称, 编码, 名称, 错误类型, with empty and
                                                // repeated names dropped.
                                                var str = child.GetValue("CheckAttribute").ToString().Split('|');

                                                dt.Columns.Clear();
                                                //设置列名
                                                DataColumn dc1 = new DataColumn("错误信息", Type.GetType("System.String"));
                                                DataColumn dc2 = new DataColumn("所在单位工程名称", Type.GetType("System.String"));
                                                DataColumn dc3 = new DataColumn("错误类型", Type.GetType("System.String"));
                                                dt.Columns.Add(dc1);
                                                dt.Columns.Add(dc2);

                                                DataColumn dc = null;
                                                for (int i = 0; i < str.Length; i++)
                                                {
                                                    dc = new DataColumn(str[i], Type.GetType("System.String"));
                                                    if (!dt.Columns.Contains(str[i]) && !string.IsNullOrEmpty(str[i]))
                                                        dt.Columns.Add(dc);
                                                }
                                                dt.Columns.Add(dc3);
                                            }

                                            // The fallback is computed on the first rule only,
                                            // since validatePath1 is non-empty afterwards. In a 招标
                                            // solution it is file1 with every 控制价 replaced by 招标,
                                            // for example …\清单\控制价\x.xml becomes …\清单\招标\x.xml.
                                            // Otherwise it is TempDir\招标书\GEFile\<name>.xml.
                                            if (string.IsNullOrEmpty(validatePath1))
                                            {
                                                if (GEB7ServiceManager.SlnService.SlnType.ToString() == "招标")
                                                {

                                                    validatePath1 = file1.Replace("控制价", "招标");
                                                }
                                                else
                                                {
                                                    validatePath1 = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.TempDir,
                                                        "招标书", "GEFile", $"{name}.xml");
                                                }

                                            }
                                            // A Type that matches no case leaves resule true, so
                                            // that rule passes.
                                            switch (child.GetValue("Type"))
                                            {
                                                case "CheckXSDInterface":
                                                    {
                                                        // Checks file1 against the list's own model node at
                                                        // 清单/<parent element>/<NodeName>.
                                                        resule = ImportHelper.Check(file1, new DataModel($"清单/{Node.ParentNode.Name}/{NodeName}"),out message);
                                                        break;
                                                    }
                                                case "CheckMainQuantityCount":
                                                    {
                                                        // Min and Max must hold integer text. int.Parse
                                                        // throws otherwise, and nothing in this command
                                                        // catches it.
                                                        resule =
                                                            XmlHelper.CheckMainQutityCount(file1,
                                                                child.GetValue("CheckPath"), child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckAttribute"), child.GetValue("Value"),
                                                                int.Parse(child.GetValue("Min")),
                                                                int.Parse(child.GetValue("Max")),
                                                                out message);
                                                        break;
                                                    }
                                                case "IsNullOrEmpty":
                                                    {
                                                        resule =
                                                            XmlHelper.CheckIsNullOrEmpty(file1, child.GetValue("CheckPath"),
                                                                child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckAttribute"), out dt,
                                                                out message);
                                                        break;
                                                    }
                                                case "IsMatchItem":
                                                    {
                                                        dt = new DataTable("NullOrEmpty");
                                                        String checkType = string.Empty;
                                                        // CheckType defaults to All and ExtraCondition to an
                                                        // empty string when the attributes are absent.
                                                        if (child.Attributes["CheckType"] != null)
                                                        {
                                                            checkType = child.GetValue("CheckType");
                                                        }
                                                        else { checkType = "All"; }
                                                        string extraCondition= string.Empty;
                                                        if (child.Attributes["ExtraCondition"] != null)
                                                        {
                                                            extraCondition = child.GetValue("ExtraCondition");
                                                        }
                                                        else
                                                            extraCondition = "";
                                                        resule =
                                                            XmlHelper.CheckFiveUnifiedIsMatchItem(validatePath1, file1,
                                                                child.GetValue("CheckPath"),
                                                                child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckBlock"),
                                                                child.GetValue("CheckBlockPrimaryKey"),
                                                                child.GetValue("CheckNodePrimaryKey"),
                                                                child.GetValue("CheckAttribute"), checkType, extraCondition, out dt, out message);
                                                        break;
                                                    }
                                                case "IsAgreement":
                                                    {
                                                        // Sets both the rule result and isShowProject. When
                                                        // several IsAgreement rules exist, the last one
                                                        // decides isShowProject.
                                                        isShowProject = resule=XmlHelper.CheckProjectInfo(child.GetValue("DataPath"), child.GetValue("MatchDataPath"), file1, out message);
                                                        break;
                                                    }
                                                case "IsTheStructureConsistent":
                                                    {
                                                        resule =
                                                            XmlHelper.CheckTheStructureConsistent(validatePath1,
                                                                file1,
                                                                child.GetValue("MainNodeName"),
                                                                child.GetValue("CheckNodes"),
                                                                child.GetValue("CheckAttributes"), out message
                                                                );
                                                        break;
                                                    }
                                                case "IsKeyRepeat":
                                                    {
                                                        resule =
                                                            XmlHelper.CheckKeyRepeat(validatePath1,
                                                                file1,
                                                                child.GetValue("CheckPath"),
                                                                child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckAttribute"), out message
                                                                );
                                                        break;

                                                    }
                                                case "CheckPrimaryKeyIsRepeat":
                                                    {
                                                        dt = new DataTable("NullOrEmpty");
                                                        // The message and detail rows come back in the
                                                        // opposite out order from IsNullOrEmpty and
                                                        // IsMatchItem.
                                                        resule =
                                                            XmlHelper.CheckPrimaryKeyIsRepeat(file1, child.GetValue("CheckPath"),
                                                                child.GetValue("CheckBlock"),
                                                                child.GetValue("CheckBlockPrimaryKey"),
                                                                child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckAttribute"),
                                                                out message,
                                                                out dt
                                                                );
                                                        break;
                                                    }

                                                case "IsNegative":
                                                    {
                                                        
                                                            resule =

                                                            XmlHelper.CheckNegative(file1, child.GetValue("CheckPath"),
                                                                child.GetValue("CheckNodeName"),
                                                                child.GetValue("CheckAttribute"),
                                                                child.GetValue("Check0"),
                                                                out message
                                                                );
                                                        
                                                        break;
                                                    }

                                            }

                                            //如果是有明细的错误需要给出去处理
                                            if (dt != null && dt.Rows.Count > 0)
                                            {
                                                // Detail tables with rows are kept even when their
                                                // rule passed, and all of them go to the error
                                                // dialog.
                                                tables.Add(dt);
                                            }

                                            // A failing rule with an empty message is neither
                                            // collected nor able to stop the loop.
                                            if (resule == false)
                                            {
                                                if (!string.IsNullOrEmpty(message))
                                                {
                                                    lstError.Add(message);

                                                    // An Error-type failure reopens the earlier
                                                    // document, shows every message and table collected
                                                    // so far, and ends the command. 是否导入 and Validated
                                                    // keep the values set before the loop.
                                                    if (child.GetValue("ErrorType") == "Error")
                                                    {
                                                        filePath = this.GetValueAsString("FilePath");
                                                        filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                                        if (File.Exists(filePath))
                                                        {
                                                            DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                            this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                                        }

                                                        // The refresh notice is raised before the modal
                                                        // dialog opens.
                                                        OnPropertyChanged("RefreshVisible");
                                                        //根据错误类型弹出错误弹出框
                                                        MessageShow mess1 = new MessageShow(lstError, tables);
                                                        mess1.ShowDialog();

                                                        return;
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    //获取当前项目绑定的 项目信息【单位名称】进行判断
                                    string bidName = new DataModel("基本信息/项目情况").GetValueAsString("标段名称");


                                    // There are three outcomes. If exactly one message was
                                    // collected and an IsAgreement rule failed, the user is asked
                                    // whether to continue. If nothing was collected and no
                                    // agreement failure occurred, the import goes ahead. Any other
                                    // mix shows the error dialog.
                                    if (isShowProject == false && lstError.Count == 1)
                                    {
                                        
                                        // The question shows only the text before the first | of
                                        // the message, so 项目名称不一致|详情 shows 项目名称不一致. Both answers
                                        // queue their work with BeginInvoke, so it runs after this
                                        // handler has already raised RefreshVisible.
                                        MessageInfo.Question("温馨提示：" + lstError[0].Split('|')[0] + " 是否继续导入？", () =>
                                        {
                                                
                                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    // Amounts are filled only for the bid list in bid
                                                    // mode, or for the tender and control-price lists in
                                                    // tender mode. A missing 金额计算 node leaves the
                                                    // amounts unfilled.
                                                    if ((GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 && this.Title== "投标清单"))
                                                    {
                                                       
                                                        //读取是否具有 【金额计算】 节点如果存在，将进行金额填充之后导入
                                                        //只针对投标阶段 投标清单
                                                        var importXmlFile = file1;
                                                        // The imported XML is loaded only so InitMoney can
                                                        // read values from it. The document is never saved
                                                        // back.
                                                        var xmlDoc = new XmlDocument();
                                                        xmlDoc.Load(importXmlFile);

                                                        

                                                        // Each child of 金额计算 is one amount mapping handled
                                                        // by InitMoney.
                                                        var amountNodes = new DataModel("清单/投标/投标清单/金额计算").Node?.ChildNodes;

                                                        if (amountNodes != null)
                                                        foreach (System.Xml.XmlNode node in amountNodes)
                                                        {
                                                              this.InitMoney(xmlDoc, node);
                                                        }
                                                    }
                                                    else if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                                                    {
                                                        //这里要判断下面的是控制价还是招标清单 
                                                        DataModel amountNodes = null;
                                                        // In a 招标 solution the amount mappings come from the
                                                        // control-price list or the tender list, depending
                                                        // on the title.
                                                        if (this.Title.Equals("控制价清单"))
                                                        {
                                                            amountNodes = new DataModel("清单/控制价/控制价清单/金额计算");
                                                        }
                                                        else
                                                        {
                                                            amountNodes = new DataModel("清单/招标/招标清单/金额计算");
                                                        }

                                                        if (amountNodes.Node != null)
                                                        {
                                                            var importXmlFile = file1;
                                                            var xmlDoc = new XmlDocument();
                                                            xmlDoc.Load(importXmlFile);

                                                            foreach (System.Xml.XmlNode node in amountNodes.Node.ChildNodes)
                                                            {
                                                                this.InitMoney(xmlDoc, node);
                                                            }
                                                        }
                                                    }
                                                    // A conversion exception counts as a failure. The
                                                    // flags below are set only after a successful
                                                    // conversion.
                                                    try
                                                    {
                                                        // Conversion receives the imported XML, the relative
                                                        // FilePath and this node.
                                                        this.IsImportSuccess = ConvertToPDF.Run(file1, this.FilePath, this);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        this.IsImportSuccess = false;
                                                    }

                                                    // On failure the document is closed and a message is
                                                    // shown, and none of the import flags below are
                                                    // written.
                                                    if (!this.IsImportSuccess)
                                                    {
                                                        DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                        MessageInfo.Fail("文件转换失败，请检查文件是否正确");
                                                        return;
                                                    }
                                                    // Stores the 标段名称 read after the checks.
                                                    // RefreshVisible later compares the current 标段名称
                                                    // against this stored copy.
                                                    this.SetValue("项目名称_BAK", bidName);

                                                    this.SetValue("是否导入", true);

                                                    // On this confirm path, Validated and the parent's
                                                    // ErrorCount are set whether or not a document
                                                    // exists at FilePath afterwards.
                                                    this.SetValue("Validated", true);
                                                    //一旦数据被修改之后，需要把校验不通过置0
                                                    (_parent.Target as DataModel)?.SetValue("ErrorCount", 0,true);

                                                    // Stored as the strings True or False from
                                                    // Boolean.TrueString and Boolean.FalseString,
                                                    // following IsAnswerFile.
                                                    if (GEB7ServiceManager.SlnService.IsAnswerFile)
                                                    {
                                                        this.SetValue("答疑是否重新导入", Boolean.TrueString);
                                                    }
                                                    else
                                                    {
                                                        this.SetValue("答疑是否重新导入", Boolean.FalseString);
                                                    }
                                                    

                                                    filePath = this.GetValueAsString("FilePath");
                                                    filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                                    // Reopens the converted document at the possibly
                                                    // updated FilePath, so the view shows the new
                                                    // result.
                                                    if (File.Exists(filePath))
                                                    {
                                                        DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                        this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                                    }
                                                           OnPropertyChanged("RefreshVisible");
                                                }));
                                        }, () =>
                                        {
                                            // Declining skips conversion. If a document already
                                            // exists at FilePath, it is reopened and still marked
                                            // imported and validated, while the parent's
                                            // ErrorCount is left unchanged.
                                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    filePath = this.GetValueAsString("FilePath");
                                                    filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                                    if (File.Exists(filePath))
                                                    {
                                                        this.SetValue("是否导入", true);
                                                        this.SetValue("Validated", true);
                                                        DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                        this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                                    }
                                                    OnPropertyChanged("RefreshVisible");
                                                }));
                                        });
                                    }
                                    else if ((isShowProject == true && lstError.Count == 0))
                                    {
                                        // Path taken with no collected message and no agreement
                                        // failure. It follows the same amount-filling and
                                        // conversion steps as the confirm path.
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                                //是否具有金额计算节点，具有先将节点进行数据转换
                                                if((GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 && this.Title== "投标清单"))
                                                {
                                                    var importXmlFile = file1;
                                                    var xmlDoc = new XmlDocument();
                                                    // For a 投标 list, the imported XML is loaded even
                                                    // when no 金额计算 node exists.
                                                    xmlDoc.Load(importXmlFile);

                                                    DataModel amountNodeDatas = null;
                                                    
                                                        amountNodeDatas = new DataModel("清单/投标/投标清单/金额计算");
                                                    
                                                    if (amountNodeDatas.Node != null)
                                                    {
                                                        foreach (System.Xml.XmlNode node in amountNodeDatas.Node.ChildNodes)
                                                        {
                                                                this.InitMoney(xmlDoc, node);
                                                        }
                                                    }
                                                    
                                                }
                                                else  if(GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
                                                {
                                                    //这里要判断下面的是控制价还是招标清单 
                                                    DataModel amountNodes = null;
                                                    if (this.Title.Equals("控制价清单"))
                                                    {
                                                            amountNodes = new DataModel("清单/控制价/控制价清单/金额计算");
                                                    }
                                                    else
                                                    {
                                                            amountNodes = new DataModel("清单/招标/招标清单/金额计算");
                                                    }

                                                    if (amountNodes.Node != null)
                                                    {
                                                        var importXmlFile = file1;
                                                        var xmlDoc = new XmlDocument();
                                                        xmlDoc.Load(importXmlFile);

                                                        foreach (System.Xml.XmlNode node in amountNodes.Node.ChildNodes)
                                                        {
                                                                this.InitMoney(xmlDoc, node);
                                                        }
                                                    }
                                                    
                                                }

                                                try
                                                {
                                                    this.IsImportSuccess = ConvertToPDF.Run(file1, this.FilePath, this);
                                                }
                                                catch (Exception)
                                                {
                                                    this.IsImportSuccess = false;
                                                }

                                                if (!this.IsImportSuccess)
                                                {
                                                    DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                    MessageInfo.Fail("文件转换失败，请检查文件是否正确");
                                                    return;
                                                }

                                                // Unlike the confirm path, Validated and the
                                                // parent's ErrorCount are written only when a
                                                // document exists at FilePath after conversion.
                                                this.SetValue("项目名称_BAK", bidName);
                                                this.SetValue("是否导入", true);

                                                if (GEB7ServiceManager.SlnService.IsAnswerFile)
                                                {
                                                    this.SetValue("答疑是否重新导入", Boolean.TrueString);
                                                }
                                                else
                                                {
                                                    this.SetValue("答疑是否重新导入", Boolean.FalseString);
                                                }

                                                filePath = this.GetValueAsString("FilePath");
                                                filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);

                                                if (File.Exists(filePath))
                                                {
                                                    this.SetValue("是否导入", true);

                                                    this.SetValue("Validated", true);

                                                    DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                                    this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                                    //一旦数据被修改之后，需要把校验不通过置0
                                                    (_parent.Target as DataModel)?.SetValue("ErrorCount", 0,true);
                                                }

                                                OnPropertyChanged("RefreshVisible");
                                        }));
                                    }
                                    else
                                    {
                                        // Reached when non-stopping errors were collected, or when
                                        // an IsAgreement rule failed alongside zero or several
                                        // messages. Nothing is converted. If an earlier document
                                        // exists, it is reopened, marked imported and validated,
                                        // and ErrorCount is reset before the dialog lists the
                                        // errors.
                                        filePath = this.GetValueAsString("FilePath");
                                        filePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, filePath);
                                        if (File.Exists(filePath))
                                        {
                                            this.SetValue("是否导入", true);
                                            this.SetValue("Validated", true);
                                            DocumentHelper.CloseFile(System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, FilePath));
                                            this.Content = DocumentHelper.OpenFile(filePath, true, true);
                                            (_parent.Target as DataModel)?.SetValue("ErrorCount", 0,true);
                                        }

                                        MessageShow mess = new MessageShow(lstError, tables);
                                        mess.ShowDialog();
                                        return;

                                    }

                                    // Raised right after the confirm or direct path has been
                                    // queued. The dispatched work raises it again when it
                                    // finishes.
                                    OnPropertyChanged("RefreshVisible");
                                }

                            }
                        }
                              
                    }
                    else if (title == "总说明")
                    {
                        //弹出选择导入文章格式弹出框
                        OpenFileDialog openfiledialog = new OpenFileDialog();
                        // The general description accepts only PDF and Word files, and no checks
                        // run on it.
                        openfiledialog.Filter = "总说明文件|*.pdf;*.doc;*.docx";

                        if (openfiledialog.ShowDialog() == true)
                        {
                            // Re-reads FilePath from the model through ToSafeString before
                            // building the local path.
                            this.FilePath = this.GetValue("FilePath").ToSafeString();
                            var localFile = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, this.FilePath);

                            DocumentHelper.CloseFile(localFile, DocType.PDF);
                            // Deletes the file at the current FilePath, whatever its extension.
                            // The new content then goes to the .PDF path, and Copy there uses
                            // overwrite.
                            DeleteFile(0, false, localFile);

                            var file = openfiledialog.FileName;
                            var fileExt = System.IO.Path.GetExtension(file).ToUpper();
                            var localFilePdf = localFile.Replace(System.IO.Path.GetExtension(localFile), ".PDF");
                            if (fileExt.Equals(".PDF"))
                            {
                                File.Copy(openfiledialog.FileName, localFilePdf, true);
                            }
                            else
                            {
                                DocumentHelper.SaveAs(file, localFilePdf, DocType.DOC);
                            }
                            // The chosen source file is closed in both branches, including after a
                            // plain PDF copy.
                            DocumentHelper.CloseFile(file);
                            this.Content = DocumentHelper.OpenFile(localFilePdf, true);
                            this.SetValue("FilePath", FilePath.Replace(Path.GetExtension(FilePath), ".PDF"));
                            // After the flags are set, 签章/文件是否已转换 is reset to False on every
                            // description import.
                            this.SetValue("是否导入", true);

                            //更新转换
                            new DataModel("签章/文件是否已转换").SetValue("Value", "False");

                        }
                    }
                },
                () => true);
            }
        }

        /// <summary>
        /// Copies one value from the imported XML into the model. configNode supplies nodePath, the
        /// XPath into doc, and SavePath, the model path that receives the value.
        /// </summary>
        void InitMoney(XmlDocument doc, XmlNode configNode)
        {
            string nodepath = configNode.GetValue("nodePath");
            string savepath = configNode.GetValue("SavePath");

            //计算原值
            string value = string.Empty;
            if (configNode.Attributes["ValueAttribute_Expr"] != null)
            {
                // With ValueAttribute_Expr, the value comes from Calucate applied to the selected
                // node and that expression.
                value = this.Calucate(doc.SelectSingleNode(nodepath), configNode.GetValue("ValueAttribute_Expr"));
            }
            else
            {
                // Otherwise it reads the attribute named by ValueAttribute and falls back to an
                // empty string when the node or attribute is missing. nodePath //汇总 with
                // ValueAttribute 总价 on <汇总 总价="1500"/> stores 1500 as Value at SavePath.
                value =
                doc.SelectSingleNode(nodepath) == null ? "" : doc.SelectSingleNode(nodepath)
                                             .Attributes[configNode.GetValue("ValueAttribute")]?.Value ?? "";
            }

            //赋值到相应的节点：
            new DataModel(savepath).SetValue("Value", value);

        }
        /// <summary>
        /// 删除文件，多次尝试后，捕获异常删除失败
        /// </summary>
        private void DeleteFile(int excuteCount, bool isSuccess, string deleteFile)
        {
            // Recursive retry. Counts 0 through 8 each get an attempt, and a failure at 8 recurses
            // with 9 and stops, so there are at most nine attempts. Every caller here passes
            // isSuccess false.
            if (excuteCount > 8 || isSuccess)
                return;
            excuteCount++;

            try
            {
                //预留80毫秒让文件pdf保存，再去删除
                System.Threading.Thread.Sleep(80);

                // A file that is already gone counts as success.
                if (File.Exists(deleteFile))
                {
                    File.Delete(deleteFile);
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                // The retry happens before logging, so the innermost failure is logged first. A
                // final failure is swallowed, and the caller carries on as if the file were
                // deleted.
                DeleteFile(excuteCount, isSuccess, deleteFile);

                GEB7Logger.Error("BQItem_NavBar_DeleteFile:" + ex.Message);
            }
        }

        /// <summary>
        /// 使用该值来判断刷新按钮是否显示
        /// 如果map 中存在是否显示刷新按钮的属性，并且为true 切名称不相同
        /// </summary>
        public bool RefreshVisible
        {
            get
            {
                // Node flag that enables the refresh prompt at all.
                var isdisplay = GetValueAsBoolean("IsShowRefreshinfo");

                var bigname_bak = this.GetValueAsString("项目名称_BAK");

                var name = new DataModel("基本信息/项目情况").GetValueAsString("标段名称");
                var changed = !bigname_bak.Equals(name);

                // Non-short-circuit &, so both values are always read. A flag of true, a stored
                // 一标段 and a current 二标段 give true, while matching names give false.
                return isdisplay & changed;
            }
        }

        public string ImportTitle
        {
            get
            {
                // Prefixes the node's NodeName with 重新导入.
                return "重新导入" + this.NodeName;
            }
        }

        public string ImportFileExt
        {
            get
            {
                var f = "支持导入文件格式：";

                // Shows the same Ext value that ImportCommand uses as the file dialog filter, so
                // an empty Ext leaves only the prefix even though the dialog then uses its default
                // list.
                var ext = this.GetValueAsString("Ext");

                return f + ext;
            }
        }
    }
}
