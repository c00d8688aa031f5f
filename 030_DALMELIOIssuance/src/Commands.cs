using DALMELIO.Core;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Issuance.Command;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml;

namespace DALMELIO.Issuance
{
    public class Commands : System.Windows.Window
    {
        /// <summary>
        /// Returns null for an unregistered name.
        /// </summary>
        public ICommand GetCommand(string name)
        {
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }

        public void AddCommand(string name, ICommand command)
        {
            // Throws on a duplicate name.
            dict.Add(name, command);
        }

        public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();

        public Commands()
        {
            DataModel model = new DataModel("标书生成/接口信息");
            foreach (XmlNode node in model.Node.ChildNodes)
            {
                if (node != null && node.Attributes["Path"] != null)
                {
                    string path = string.Empty;
                    path = node.GetSafeAttributeValue("Path");
                    string value = node.GetValue("Value");
                    string pathvalue = path;
                    // Paths starting with "iif" are expressions, so they are evaluated first to
                    // get the path that is actually read.
                    if (path.StartsWith("iif"))
                    {
                        pathvalue = model.Calucate(path);
                    }
                    string newvaule = model.GetValue(pathvalue).ToSafeString();

                    // Writes only when the trimmed values differ, so whitespace-only differences
                    // leave the stored value untouched.
                    if (!value.Trim().Equals(newvaule.Trim()))
                    {
                        node.Attributes["Value"].Value = newvaule;
                    }
                }
            }
            ADDBidCommand("生成招标书", new EventHandler(Create_ZBBidFile), new DataModel("标书生成/招标"));
            ADDBidCommand("生成答疑文件", new EventHandler(Create_DYBidFile), new DataModel("标书生成/答疑"));
            ADDBidCommand("生成投标书", new EventHandler(Create_TBBidFile), new DataModel("标书生成/投标"));
        }

        private void ADDBidCommand(string CommandName, EventHandler Addevent, DataModel model)
        {
            AddCommand(CommandName, new DALMELIO.Core.Commanding.RelayCommand((sender) =>
            {
                try
                {
                    string slnName = "";
                    DataModel baseinfo = new DataModel("基本信息");
                    if (baseinfo != null)
                    {
                        slnName = Convert.ToString(baseinfo.GetValue("标段名称"));
                    }
                    // Falls back to the current solution's name when no section name is stored.
                    if (slnName == "")
                    {
                        slnName = GEB7ServiceManager.SlnService.CurrentSln.SlnName;
                    }
                    string Ext = model.GetValueAsString("Ext");
                    if (string.IsNullOrEmpty(Ext))
                    {
                        // Allows any extension when none is configured for this document type.
                        Ext = ".*";
                    }
                    var modelPad = new WorkPad.IssuancePad(slnName, Ext);
                    // Removing the handler before adding it keeps it from being attached twice,
                    // which would run the generation twice per save.
                    modelPad.OnSaved -= Addevent;
                    modelPad.OnSaved += Addevent;
                    GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = modelPad;
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so no save pad opens.
                    GEB7Logger.Error("ADDBidCommand:" + ex.Message + "     " + ex.InnerException);
                }
            },
            () =>
            {
                // The command is enabled only when the file has been converted, signed, and the
                // workbench reports zero errors.
                DataModel model_sign = new DataModel("签章");
                bool convert = Convert.ToBoolean(model_sign.GetValue("文件是否已转换"));
                DataModel model_issue = new DataModel("发布标书");
                bool issue_sign = Convert.ToBoolean(model_issue.GetValue("是否已签章"));

                bool bSign = convert && issue_sign;
                return bSign && GEB7ServiceManager.WorkBenchService.ErrorCout == 0;
            }));
        }

        private void Create_ZBBidFile(object sender, EventArgs e)
        {
            DataModel dmd = new DataModel("发布标书");
            // Only the exact string "True" marks a clarification document, which blocks tender
            // generation. The clarification command below requires the opposite.
            if ((dmd.GetValue("是否是答疑文件")).Equals(bool.TrueString))
            {
                MessageInfo.ShowWarningInfo("当前是答疑文件，不能生成招标书,只能生成答疑文件！");
            }
            else
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = new ProgressBarWin(sender, BidType.BidZB);
            }
        }

        private void Create_DYBidFile(object sender, EventArgs e)
        {
            DataModel dmd = new DataModel("发布标书");
            if ((dmd.GetValue("是否是答疑文件")).Equals(bool.TrueString))
            {
                GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = new ProgressBarWin(sender, BidType.BidDY);
            }
            else
            {
                MessageInfo.ShowWarningInfo("当前不是答疑文件，请创建答疑之后再生成！");
            }
        }

        private void Create_TBBidFile(object sender, EventArgs e)
        {
            GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = new ProgressBarWin(sender, BidType.BidTB);
        }
    }
}
