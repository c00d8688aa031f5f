/*
 * Registers three bid-generation commands by name and carries out the generation each one leads
 * to. The constructor first refreshes the stored interface values from their source paths. It then
 * registers commands that open an IssuancePad, with its OnSaved event bound to Create_ZBBidFile,
 * Create_DYBidFile or Create_TBBidFile. Each handler calls CreateBidFile, which checks the
 * installed template and its version, saves the solution, checks signatures through
 * AllPdfSignature and passes the pad's output path to BidFileGenerator. After a BidZB or BidDY
 * file succeeds, a BidKZJ file may follow; CheckMultiFiles or IsCreateKZJ decides whether it does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Command;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.ViewModels;
using DALMELIO.Issuance.WorkPad;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core;
using DALMELIO.Issuance.Command;
using System.IO;
using DALMELIO.Core.Service;

namespace DALMELIO.Issuance
{
    /// <summary>
    /// Acts as a name-to-ICommand lookup: GetCommand returns null for an unknown name, and
    /// AddCommand throws on a name already registered because Dictionary.Add rejects duplicate
    /// keys.
    /// </summary>
    public class Commands : Window
    {
        /// <summary>
        /// 按名称获取命令
        /// </summary>
        public ICommand GetCommand(string name)
        {
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        public void AddCommand(string name, ICommand command)
        {
            dict.Add(name, command);
        }

        /// <summary>
        /// Public and writable, so entries can also be added or replaced here directly, without
        /// AddCommand's duplicate-key exception.
        /// </summary>
        public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();

        public Commands()
        { 
            // Each child of the interface-info node that has a Path attribute is re-read from the
            // data model, so its stored Value matches current data before any command runs.
            DataModel data = new DataModel("标书生成/接口信息");//从上一步更新过来这几个的值
            foreach (XmlNode node in data.Node.ChildNodes)
            {
                if (node != null)
                {
                    if (node.Attributes["Path"] != null)
                    {
                        string strPath = string.Empty;
                        strPath =node.GetSafeAttributeValue("Path");
                        string strValue = node.GetValue("Value");
                        string strCalcPath = strPath;
                        // Paths beginning with iif are expressions; Calucate turns one into the
                        // path that is actually read below.
                        if (strPath.StartsWith("iif"))
                        {
                            strCalcPath = data.Calucate(strPath);
                        }
                        string strNewValue = data.GetValue(strCalcPath).ToSafeString();
                        // The values are compared after trimming, so a value that differs only in
                        // surrounding whitespace is left as it was.
                        if (!strValue.Trim().Equals(strNewValue.Trim()))
                        {
                            node.Attributes["Value"].Value = strNewValue;
                        }
                    }
                }
            }//指向上一步来更新

            // The three commands share ADDBidCommand and differ only in name, in the OnSaved
            // handler and in the node that supplies the file extension.
            ADDBidCommand("生成招标书", (new EventHandler(this.Create_ZBBidFile)), new DataModel("标书生成/招标"));
            ADDBidCommand("生成答疑文件", (new EventHandler(this.Create_DYBidFile)), new DataModel("标书生成/答疑"));
            ADDBidCommand("生成投标书", (new EventHandler(this.Create_TBBidFile)), new DataModel("标书生成/投标"));
            
            
        }

        /// <summary>
        /// 文件是否已盖章
        /// </summary>
        private bool AllPdfSignature(BidType ABidType, ref string NotSignaturePdf)
        {
            // Examines the first child of 发布标书 whose name maps to ABidType and checks its listed
            // files. Returns true when every included file flagged Check exists and passes
            // PDFHelper.isSignature, or when no child matches. NotSignaturePdf receives the Name
            // of each included file in turn, so on failure it names the file that failed. Any
            // exception gives false.
            try
            {
                DataModel bidList = new DataModel("发布标书");
                var check = false ; //是否生成控制价
                var CanNotSign = true; // 必须盖章

                foreach (XmlNode node in bidList.Node.ChildNodes)
                {

                    // Names outside the four cases keep this BidZB default, so such a child is
                    // treated as the BidZB node.
                    BidType _BidType = BidType.BidZB;
                    switch (node.Name)
                    {
                        case "招标":
                            _BidType = BidType.BidZB;
                            break;
                        case "投标":
                            _BidType = BidType.BidTB;
                            break;
                        case "控制价":
                            _BidType = BidType.BidKZJ;
                            break;
                        case "答疑":
                            _BidType = BidType.BidDY;
                            break;
                    }
                    if (_BidType != ABidType) { continue; }
                    // The signature directory is keyed by solution type, except for BidDY, which
                    // always uses 答疑.
                    var Seltype = GEB7ServiceManager.SlnService.SlnType.ToSafeString();
                    Seltype = _BidType == BidType.BidDY ? "答疑" : Seltype;

                    // check takes the list's Visible flag and stays false if that node is absent;
                    // while it is false, files whose path contains 签章 are skipped below.
                    var AppData = new DataModel("清单/" + node.Name);
                    if (AppData.Node != null)
                    {
                        check = AppData.GetValue("Visible").ToSafeBoolean(false);
                    }
                    // MustHave defaults to true; when it is false, 签章 files that are not on disk
                    // are skipped instead of being checked.
                    AppData = new DataModel("签章/签章文件目录/" + Seltype + "/" + (node.Name == "控制价" ? "控制价清单" : "工程量清单"));
                    if (AppData.Node != null)
                    {
                        CanNotSign = AppData.GetValue("MustHave").ToSafeBoolean(true);
                    }
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        
                        // Trim strips backslashes at both ends of filePath; a leading one would
                        // make Path.Combine treat the path as rooted and drop WordDir.
                        string strFullPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, (child as XmlElement).GetAttribute("filePath").Trim(new char[] { '\\' }));
                        // Files without a Visible attribute are always included; others only when
                        // their Visible value is true.
                        if (child.Attributes["Visible"] == null || new DataModel(child.GetXPath()).GetValueAsBoolean("Visible"))
                        {
                            if (check == false)//不生成时 跳过签章文件
                            {
                                if ((child as XmlElement).GetAttribute("filePath").Contains("签章")) { continue; }
                            }
                            if (CanNotSign == false)
                            {
                                if ((child as XmlElement).GetAttribute("filePath").Contains("签章") && !File.Exists(strFullPath)) { continue; }
                            }
                            // Set before the Check test so that a failure below reports this
                            // file's name.
                            NotSignaturePdf = (child as XmlElement).GetAttribute("Name");
                            // Example: child A (Check true, file present and signed) then child B
                            // (Check true, file missing): A gets Value true, B gets Value false,
                            // and the method returns false with NotSignaturePdf holding B's Name.
                            if (new DataModel(child.GetXPath()).GetValue("Check").ToSafeBoolean())//选中标记需要签章文件--验证不合格直接阻断
                            {
                                if (!File.Exists(strFullPath) ||
                                !PDFHelper.isSignature(strFullPath))
                                {
                                    (child as XmlElement).SetAttribute("Value", false.ToSafeString());
                                    return false;
                                }
                                (child as XmlElement).SetAttribute("Value", true.ToSafeString());
                            }
                        }
                    }
                    // Only the first child matching ABidType is examined; later children of the
                    // same type are ignored.
                    break;
                }
            }
            catch (Exception ex)
            {
                string strMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否生成控制价
        /// </summary>
        private bool IsCreateKZJ()
        {
            // Returns false when the 清单/控制价 node exists with Visible false. Otherwise the result
            // is whether the file named by the filePath of 是否生成控制价 exists under WordDir, and that
            // result is also written to the node's Value. A missing 是否生成控制价 node gives false and
            // writes nothing.
            DataModel AppData = new DataModel("清单/控制价");
            if (AppData.Node != null && AppData.GetValue("Visible").ToSafeBoolean() == false)
            {
                return false;
            }
            else
            {
                DataModel bidList = new DataModel("发布标书");
                XmlNode SignatureNode = bidList.Node.SelectSingleNode("是否生成控制价");
                if (SignatureNode == null) return false;
                
                var w = (bidList.Node.SelectSingleNode("是否生成控制价") as XmlElement).GetAttribute("filePath");
                w = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, w.Trim(new char[] { '\\' }));

                if (w != "" && File.Exists(w))
                {
                    (bidList.Node.SelectSingleNode("是否生成控制价") as XmlElement).SetAttribute("Value", true.ToSafeString());
                    return true;
                }
                else
                {
                    (bidList.Node.SelectSingleNode("是否生成控制价") as XmlElement).SetAttribute("Value", false.ToSafeString());
                    return false;
                }
            }
        }

        #region  文件生成事件
        /// <summary>
        /// 添加生成投标文件命令
        /// </summary>
        /// <param name="CommandName">标书类型</param>
        /// <param name="Addevent">后续处理事件</param>
        /// <param name="model">数据模型</param>
        private void ADDBidCommand(string CommandName, EventHandler Addevent, DataModel model)
        {


            // Running the command only opens an IssuancePad and assigns it to ModelWorkbenchPad;
            // generation starts later, when the pad raises OnSaved and Addevent is called with the
            // pad as sender.
            AddCommand(CommandName, new RelayCommand((sender) =>
            {

                try
                {

                    // The default file name is the 标段名称 value, or the solution name when that
                    // value is empty.
                    string strName = "";
                    DataModel BidTBModel = new DataModel("基本信息");
                    if (BidTBModel != null)
                    {
                        strName = Convert.ToString(BidTBModel.GetValue("标段名称"));
                    }
                    if (strName == "")
                    {
                        strName = GEB7ServiceManager.SlnService.CurrentSln.SlnName;
                    }
                    // Without an Ext value the pad gets .*, which becomes both its default file
                    // suffix and its save-dialog filter.
                    string Ext = model.GetValueAsString("Ext");
                    if (string.IsNullOrEmpty(Ext))
                    {
                        Ext = ".*";
                    }


                    IssuancePad pad = new IssuancePad(strName, Ext);
                    // Removing before adding keeps Addevent subscribed only once.
                    pad.OnSaved -= Addevent;
                    pad.OnSaved += Addevent;

                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = pad;

                }
                catch (Exception ex)
                {
                    // Failures here are only written to the console.
                    Console.WriteLine(ex.Message + "     " + ex.InnerException);
                }
            }, () =>
            {
                // The command can run only when 文件是否已转换 and 是否已签章 are both true and ErrorCout is
                // zero.
                bool check = Convert.ToBoolean(new DataModel("签章").GetValue("文件是否已转换"));
                bool check1 = Convert.ToBoolean(new DataModel("发布标书").GetValue("是否已签章"));
                return check && check1 && GEB7ServiceManager.WorkBenchService.ErrorCout == 0;
            }));
        }


        /// <summary>
        /// 生成标书文件
        /// </summary>
        /// <param name="sender"></param>
        private bool CreateBidFile(object sender, BidType ABidType)
        {
            // Shared by every handler; returns true only when BidFileGenerator succeeds. Before
            // that it requires Data.xml in the template folder for the project's 行业 and 专业. That
            // file's 工具版本 must equal both the project's 工具版本 and its 创建版本, and AllPdfSignature
            // must pass for ABidType. Each failed step shows a message and returns false, as does
            // any exception.
            try
            {
                DataModel data = new DataModel("设置");
                string strTemplatePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.GetRegionTemplate(),
                    data.GetValue("行业").ToSafeString(), data.GetValue("专业").ToSafeString());
                if (!File.Exists(Path.Combine(strTemplatePath, "Data.xml")))
                {
                    MessageInfo.ShowFailInfo(string.Format("本机未安装[{0}.{1}.{2}]模板，禁止生成标书！", data.GetValue("地区").ToSafeString(),
                        data.GetValue("行业").ToSafeString(), data.GetValue("专业").ToSafeString()));
                    return false;
                }
                string strDataPath = Path.Combine(strTemplatePath, "Data.xml");
                XmlDocument doc = new XmlDocument();
                doc.Load(strDataPath);
                // A missing 设置/工具版本 element gives null here, which the IsNullOrEmpty test treats
                // as incompatible.
                string strToolVersion = (doc.DocumentElement.SelectSingleNode("设置/工具版本") as XmlElement)?.GetAttribute("Value");
                // Example: template version 2.0, project 工具版本 2.0 and 创建版本 1.9 still blocks
                // generation, because both must match.
                if (string.IsNullOrEmpty(strToolVersion) ||
                     strToolVersion != data.GetValue("工具版本").ToSafeString() ||
                     strToolVersion != data.GetValue("创建版本").ToSafeString())
                {
                    MessageInfo.ShowFailInfo(string.Format("该工程版本{0}与最新模板{1}不兼容，禁止生成标书！", data.GetValue("创建版本").ToSafeString(), strToolVersion));
                    return false;
                }

                //生成标书前保存一下文件
                GEB7ServiceManager.SlnService.SaveSln();
                var strNotSignature = "";
                //验证是否已盖章
                if (!AllPdfSignature(ABidType, ref strNotSignature))
                {
                    MessageInfo.ShowFailInfo(strNotSignature + " 文件没有盖章或数字签名！不能生成标书文件");
                    return false;
                }

                // sender must be the IssuancePad that raised OnSaved; its path box supplies the
                // output file.
                string bidFileName = (sender as IssuancePad).path.Text.ToString();
                if (ABidType == BidType.BidKZJ)
                {
                    // For BidKZJ the same path is reused with the extension from 标书生成/控制价; for
                    // example, C:\out\A.abc with .def becomes C:\out\A.def, beside the main file.
                    bidFileName = Path.ChangeExtension(bidFileName, new DataModel("标书生成/控制价").GetValue("Ext").ToSafeString());
                }

                // BidFileGenerator receives the interface-info node that the constructor
                // refreshed.
                BidFileGenerator BidCreator = new BidFileGenerator(new DataModel("标书生成/接口信息"), GEB7ServiceManager.SlnService.CurrentSln.WordDir, bidFileName);

                return BidCreator.CreateBidFile(ABidType);
            }
            catch (Exception ex)
            {
                MessageInfo.ShowFailInfo("标书生成失败！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 生成招标书文件
        /// </summary>
        /// <param name="sender"></param>
        private void Create_ZBBidFile(object sender, EventArgs e)
        {
            // Data is saved first; generation is refused for a 答疑 project, which must go through
            // Create_DYBidFile instead.
            GEB7ServiceManager.SlnService.CurrentSln.SaveData();
            if (new DataModel("发布标书").GetValue("是否是答疑文件").Equals(true.ToSafeString()))
            {
                MessageInfo.ShowWarningInfo("当前是答疑文件，不能生成招标书,只能生成答疑文件！");
                return;
            }
            string strError = "";
            if (CreateBidFile(sender, BidType.BidZB))
            {


                // With CheckMultiFiles set, every file under 发布标书/控制价 is checked on disk;
                // otherwise IsCreateKZJ decides from its single file.
                if (new DataModel("发布标书/是否生成控制价").GetValue("CheckMultiFiles").ToSafeBoolean())
                {
                    XmlNodeList KzjList = new DataModel("发布标书/控制价").Node.ChildNodes;
                    if (new DataModel("清单/控制价").GetValue("Visible").ToSafeBoolean() && KzjList.Count > 0)
                    {
                        List<string> ErrorList = new List<string>();
                        foreach (XmlNode item in KzjList)
                        {
                            string KzjFilePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, (item as XmlElement).GetAttribute("filePath").Trim(new char[] { '\\' }));
                            if (!File.Exists(KzjFilePath))
                            {
                                ErrorList.Add((item as XmlElement).GetAttribute("Name"));
                            }
                        }
                        (new DataModel("发布标书/是否生成控制价").Node as XmlElement).SetAttribute("Value", ErrorList.Count == 0 ? true.ToSafeString() : false.ToSafeString());
                        // Example with 3 control-price files: 1 missing shows that name and stops;
                        // all 3 missing reports nothing and finishes without a BidKZJ file; none
                        // missing goes on to generate it. Stopping here leaves 是否已生成标书 unchanged,
                        // though BidZB generation already succeeded.
                        if (ErrorList.Count > 0 && ErrorList.Count < KzjList.Count)
                        {
                            string ErrorStr = "";
                            foreach (var ErrStr in ErrorList)
                            {
                                ErrorStr += string.Format("{0} ", ErrStr);
                            }
                            MessageInfo.ShowFailInfo(ErrorStr + "没有导入！不能生成控制价文件");
                            return;
                        }
                        if (ErrorList.Count == 0)
                        {
                            // This explicit check lets the message name the control-price file;
                            // CreateBidFile runs the same check again.
                            if (!AllPdfSignature(BidType.BidKZJ, ref strError))
                            {
                                MessageInfo.ShowFailInfo(strError + " 文件没有盖章或数字签名！不能生成控制价文件");
                                return;
                            }
                            if (!CreateBidFile(sender, BidType.BidKZJ)) { return; }
                        }
                    }
                }
                else if (IsCreateKZJ())
                {
                    if (!AllPdfSignature(BidType.BidKZJ, ref strError))
                    {
                        MessageInfo.ShowFailInfo(strError + " 文件没有盖章或数字签名！不能生成控制价文件");
                        return;
                    }

                    if (!CreateBidFile(sender, BidType.BidKZJ)) { return; }
                }

                // Reached only when every attempted step succeeded; it marks the project as
                // generated and closes the pad if the pad is still the workbench pad.
                new DataModel("发布标书").SetValue("是否已生成标书", true.ToSafeString());
                MessageInfo.ShowSuccessInfo("标书生成成功！", "");
                if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is IssuancePad)
                {
                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
                }
            }
        }
        /// <summary>
        /// 生成答疑文件
        /// </summary>
        /// <param name="sender"></param>
        private void Create_DYBidFile(object sender, EventArgs e)
        {
            // Follows Create_ZBBidFile with BidDY but runs only for a 答疑 project; any other
            // project gets a warning. The control-price steps are the same.
            if (new DataModel("发布标书").GetValue("是否是答疑文件").Equals(true.ToSafeString()))
            {
                string strError = "";
                if (CreateBidFile(sender, BidType.BidDY))
                {

                    if (new DataModel("发布标书/是否生成控制价").GetValue("CheckMultiFiles").ToSafeBoolean())
                    {
                        XmlNodeList KzjList = new DataModel("发布标书/控制价").Node.ChildNodes;
                        if (new DataModel("清单/控制价").GetValue("Visible").ToSafeBoolean() && KzjList.Count > 0)
                        {
                            List<string> ErrorList = new List<string>();
                            foreach (XmlNode item in KzjList)
                            {
                                string KzjFilePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, (item as XmlElement).GetAttribute("filePath").Trim(new char[] { '\\' }));
                                if (!File.Exists(KzjFilePath))
                                {
                                    ErrorList.Add((item as XmlElement).GetAttribute("Name"));
                                }
                            }
                            (new DataModel("发布标书/是否生成控制价").Node as XmlElement).SetAttribute("Value", ErrorList.Count == 0 ? true.ToSafeString() : false.ToSafeString());
                            // Same rule as for BidZB: some but not all control-price files absent
                            // stops with their names; all absent skips BidKZJ silently.
                            if (ErrorList.Count > 0 && ErrorList.Count < KzjList.Count)
                            {
                                string ErrorStr = "";
                                foreach (var ErrStr in ErrorList)
                                {
                                    ErrorStr += string.Format("{0} ", ErrStr);
                                }
                                MessageInfo.ShowFailInfo(ErrorStr + "没有导入！不能生成控制价文件");
                                return;
                            }
                            if (ErrorList.Count == 0)
                            {
                                if (!AllPdfSignature(BidType.BidKZJ, ref strError))
                                {
                                    MessageInfo.ShowFailInfo(strError + " 文件没有盖章或数字签名！不能生成控制价文件");
                                    return;
                                }

                                if (!CreateBidFile(sender, BidType.BidKZJ)) { return; }
                            }
                        }
                    }
                    else if (IsCreateKZJ())
                    {
                        if (!AllPdfSignature(BidType.BidKZJ, ref strError))
                        {
                            MessageInfo.ShowFailInfo(strError + " 文件没有盖章或数字签名！不能生成控制价文件");
                            return;
                        }

                        if (!CreateBidFile(sender, BidType.BidKZJ)) { return; }
                    }

                    new DataModel("发布标书").SetValue("是否已生成标书", true.ToSafeString());
                    MessageInfo.ShowSuccessInfo("标书生成成功！", "");
                    if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is IssuancePad)
                    {
                        GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
                        return;
                    }
                }
            }
            else
            {
                MessageInfo.ShowWarningInfo("当前不是答疑文件，请创建答疑之后再生成！");
            }
        }

        /// <summary>
        /// 生成投标书文件
        /// </summary>
        /// <param name="sender"></param>
        private void Create_TBBidFile(object sender, EventArgs e)
        {

            // Generates the BidTB file with no control-price step, then shows a success message
            // with an optional note.
            if (CreateBidFile(sender, BidType.BidTB))
            {
                string strBidCreateSuccess = "标书生成成功！";
                DataModel dataModel = new DataModel("标书生成/数据信息");
                string strToolTip = dataModel.GetValueAsString("投标标书生成成功提示信息");
                if (dataModel != null && dataModel.Node != null && !string.IsNullOrEmpty(strToolTip))
                {
                    // Each child of 标书生成/数据信息 fills its placeholder: a child named N with value V
                    // turns every {@N@} in the note into V. The 重要提示 prefix is added only when the
                    // note is non-empty.
                    foreach (XmlNode node in dataModel.Node.ChildNodes)
                    {
                        strToolTip = strToolTip.Replace("{@" + node.Name + "@}", dataModel.GetValueAsString(node.Name));
                    }
                    strToolTip = "重要提示 :" + strToolTip;
                }

                MessageInfo.ShowSuccessInfo(strBidCreateSuccess, strToolTip);

                if (GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad is IssuancePad)
                {
                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = null;
                }
            }
        }


        #endregion
    }

}
