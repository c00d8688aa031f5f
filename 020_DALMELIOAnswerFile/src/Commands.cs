/*
 * Holds a name-keyed registry of WPF commands and registers the two answer-file menu commands in
 * its constructor. "创建答疑" repeats the copy-and-repoint flow of AnswerFileManger.NewAnswerFile,
 * with extra resets of the generated flag, a fresh 答疑文件 folder and a No attribute on the list
 * entry. "更新答疑文件" asks whether to save first, builds a file filter from the 标书生成 settings and
 * hands the chosen file to SolutionModel.UpdateAnswerFile. Both commands read and write shared
 * state through GEB7ServiceManager and DataModel paths.
 */
using DALMELIO.Core;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Util;
using DALMELIO.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Xml;

namespace DALMELIO.AnswerFile
{
    public class Commands
    {
        /// <summary>
        /// 命令库
        /// </summary>
        public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();

        /// <summary>
        /// 获取菜单命令
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ICommand GetCommand(string name)
        {
            // Returns null for an unknown name instead of throwing.
            if (dict.ContainsKey(name)) return dict[name];
            return null;
        }

        /// <summary>
        /// 增加菜单命令
        /// </summary>
        /// <param name="name"></param>
        /// <param name="command"></param>
        public void AddCommand(string name, ICommand command)
        {
            // Dictionary.Add throws ArgumentException if the name is already registered, so each
            // name can be added only once.
            dict.Add(name, command);
        }

        public Commands()
        {
            AddCommand("创建答疑", new Core.Commanding.RelayCommand(sender =>
            {
                if (new Core.ViewModels.DataModel("发布标书").GetValue("是否已生成标书").Equals(false.ToString()))
                {
                    Core.Controls.MessageBox.MessageInfo.ShowWarningInfo("请先签章生成招标文件，再新建答疑!");
                    return;
                }
                // The generated flag is cleared before the copy starts, so CanExecute reports
                // false from this point until the flag is set to "True" elsewhere.
                new Core.ViewModels.DataModel("发布标书").SetValue("是否已生成标书", false.ToString());
                //1.将当前标书文件copy到文件夹：答疑列表下
                string answerFileParentDir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.TempDir, "答疑列表");
                if (!Directory.Exists(answerFileParentDir))
                {
                    Directory.CreateDirectory(answerFileParentDir);
                }
                // Numbering matches NewAnswerFile: the existing subfolder count plus one, so three
                // folders give No "4".
                string No = (Directory.GetDirectories(answerFileParentDir).Length + 1).ToSafeString();
                var slnDir = new DirectoryInfo(GEB7ServiceManager.SlnService.CurrentSln.WordDir);
                string answerFileDir = Path.Combine(answerFileParentDir, No);

                foreach (var item in Directory.GetDirectories(GEB7ServiceManager.SlnService.CurrentSln.WordDir))
                {
                    var dInfo = new DirectoryInfo(item);
                    if (dInfo.Name.Equals("答疑列表")) continue;
                    if (0 == Directory.GetDirectories(item).Length && 0 == Directory.GetFiles(item).Length) continue;
                    FileHelper.CopyDirectory(item, answerFileDir);
                }
                foreach (var item in Directory.GetFiles(GEB7ServiceManager.SlnService.CurrentSln.WordDir))
                {
                    string fName = Path.GetFileName(item);
                    FileHelper.Copy(item, Path.Combine(answerFileDir, fName), false);
                }

                //创建答疑文件夹
                string answerFileInfo = Path.Combine(answerFileDir, "答疑文件");
                // Any 答疑文件 folder present after the copy is deleted recursively with its contents,
                // then recreated empty.
                if (Directory.Exists(answerFileInfo))
                {
                    var dir = new DirectoryInfo(answerFileInfo);
                    dir.Delete(true);
                }
                if (!Directory.Exists(answerFileInfo))
                {
                    Directory.CreateDirectory(answerFileInfo);
                }
                //2.更改代码指向
                GEB7ServiceManager.SlnService.CurrentSln.WordDir = answerFileDir;
                GEB7ServiceManager.SlnService.IsAnswerFile = true;

                // Reloads after WordDir and IsAnswerFile change and before the 编制答疑 model is
                // built, so the list edits below work on the reloaded data.
                Core.ViewModels.DataModel.ReLoad();
                //3.更新工程视图／工作台目录树
                var sln = new Core.ViewModels.DataModel("编制答疑");
                XmlNode Items = sln.Node.SelectSingleNode("Template/Item").Clone();

                ((XmlElement)Items).SetAttribute("name", "答疑文件" + No);
                ((XmlElement)Items).SetAttribute("No", No);
                ((XmlElement)Items).SetAttribute("CreatTime", DateTime.Now.Year + "." + DateTime.Now.Month + "." + DateTime.Now.Day);
                ((XmlElement)Items).SetAttribute("FilePath", GEB7ServiceManager.SlnService.CurrentSln.WordDir);
                sln.Node.SelectSingleNode("答疑列表").AppendChild(Items);

                int index = No.ToInt16();
                if (index > 1)
                {
                    index -= 1;
                    // Positional XPath is 1-based: No "4" selects Item[3], the entry before the
                    // one just appended, and makes it non-editable.
                    XmlElement xmlElement = sln.Node.SelectSingleNode("答疑列表/Item[" + index + "]") as XmlElement;
                    xmlElement.SetAttribute("isEnableEidite", false.ToString());
                }
                new Core.ViewModels.DataModel("发布标书").SetValue("是否已签章", false.ToString());
                // The generated flag is written again here, together with the other 发布标书 flags,
                // before SaveData persists them.
                new Core.ViewModels.DataModel("发布标书").SetValue("是否已生成标书", false.ToString());
                new Core.ViewModels.DataModel("发布标书").SetValue("是否是答疑文件", true.ToString());

                GEB7ServiceManager.SlnService.CurrentSln.SaveData();

                // The cache is cleared and add-ins are reinitialised last, after the data has been
                // saved under the new WordDir.
                GEB7ServiceManager.WorkBenchService.Cache.Clear();
                GEB7ServiceManager.SlnService.CurrentSln.InitAddins();
            }, () => GEB7ServiceManager.WorkBenchService.ErrorCout==0  &&new Core.ViewModels.DataModel("发布标书").GetValue("是否已生成标书").Equals(true.ToString())));
            //更新答疑文件
            AddCommand("更新答疑文件", new Core.Commanding.RelayCommand(sender =>
            {
                // The first callback saves the solution with SaveSln and then runs the import; the
                // second runs the same import without saving.
                Core.Controls.MessageBox.MessageInfo.Question("更新之前是否保存工程?", () => {
                    GEB7ServiceManager.SlnService.SaveSln();

                    var dialog = new OpenFileDialog();
                    string filter = "标书文件(";
                    var dataModel = new Core.ViewModels.DataModel("标书生成");
                    bool IsOver = false;

                    string str = "";
                    if (dataModel.Node.SelectSingleNode("招标") != null)
                    {
                        // Patterns come from the Ext values of the 招标 and 答疑 nodes. For example,
                        // Ext ".a" and ".b" give str "*.a;*.b" and the filter
                        // "标书文件(*.a;*.b)|*.a;*.b".
                        string Ext = dataModel.Node.SelectSingleNode("招标").GetValue("Ext");
                        if (!string.IsNullOrEmpty(Ext))
                        {
                            str += "*" + Ext;
                        }
                        else
                        {
                            // IsOver marks an empty 招标 Ext, so no ";" separator is written before
                            // the 答疑 pattern, giving "*.b" on its own.
                            IsOver = true;
                        }
                    }
                    if (dataModel.Node.SelectSingleNode("答疑") != null)
                    {
                        string Ext = dataModel.Node.SelectSingleNode("答疑").GetValue("Ext");
                        if (!string.IsNullOrEmpty(Ext))
                        {
                            if (!IsOver)
                            {
                                str += ";";
                            }
                            str += ("*" + Ext);
                        }
                        else
                        {
                            IsOver = true;
                        }
                    }
                    // The description and the pattern list both use str. With no Ext at all, the
                    // filter becomes "标书文件()|".
                    filter = filter + str + ")|" + str;
                    dialog.Filter = filter;

                    if (dialog.ShowDialog() == true)
                    {
                        string SlnPath = GEB7ServiceManager.SlnService.CurrentSln.FullName;
                        var model = new SolutionModel();
                        if (new Core.ViewModels.DataModel("示范文本/投标/商务标").Node != null)
                        {
                            model.TendererName = new Core.ViewModels.DataModel("示范文本/投标/商务标").GetValueAsString("投标人名称");
                        }
                        // The tenderer name falls back to 投标基本信息/投标人基本信息 only when the 商务标 model
                        // is missing or yields an empty name.
                        if (string.IsNullOrEmpty(model.TendererName) &&new Core.ViewModels.DataModel("投标基本信息/投标人基本信息").Node != null)
                        {
                            model.TendererName = new Core.ViewModels.DataModel("投标基本信息/投标人基本信息").GetValueAsString("投标人名称");
                        }
                        model.SrcProject = dialog.FileName;
                        // SrcProject is set to the chosen file before UpdateAnswerFile is called
                        // with that same path.
                        model.UpdateAnswerFile(dialog.FileName);
                    }

                }, () => {
                    // Runs the same filter-building and import sequence as above, without saving
                    // the solution first.
                    var dialog = new OpenFileDialog();
                    string filter = "标书文件(";
                    var dataModel = new Core.ViewModels.DataModel("标书生成");
                    bool IsOver = false;

                    string str = "";
                    if (dataModel.Node.SelectSingleNode("招标") != null)
                    {
                        string Ext = dataModel.Node.SelectSingleNode("招标").GetValue("Ext");
                        if (!string.IsNullOrEmpty(Ext))
                        {
                            str += "*" + Ext;
                        }
                        else
                        {
                            IsOver = true;
                        }
                    }
                    if (dataModel.Node.SelectSingleNode("答疑") != null)
                    {
                        string Ext = dataModel.Node.SelectSingleNode("答疑").GetValue("Ext");
                        if (!string.IsNullOrEmpty(Ext))
                        {
                            if (!IsOver)
                            {
                                str += ";";
                            }
                            str += ("*" + Ext);
                        }
                        else
                        {
                            IsOver = true;
                        }
                    }
                    filter = filter + str + ")|" + str;
                    dialog.Filter = filter;

                    if (dialog.ShowDialog() == true)
                    {
                        string SlnPath = GEB7ServiceManager.SlnService.CurrentSln.FullName;
                        var model = new SolutionModel();
                        if (new Core.ViewModels.DataModel("示范文本/投标/商务标").Node != null)
                        {
                            model.TendererName = new Core.ViewModels.DataModel("示范文本/投标/商务标").GetValueAsString("投标人名称");
                        }
                        if (string.IsNullOrEmpty(model.TendererName) && new Core.ViewModels.DataModel("投标基本信息/投标人基本信息").Node != null)
                        {
                            model.TendererName = new Core.ViewModels.DataModel("投标基本信息/投标人基本信息").GetValueAsString("投标人名称");
                        }
                        model.SrcProject = dialog.FileName;
                        model.UpdateAnswerFile(dialog.FileName);
                    }
                });
               
            }, () =>{                return new Core.ViewModels.DataModel("编制答疑").GetValue("Visible").ToSafeBoolean();
            
            }));
    }
    }
}
