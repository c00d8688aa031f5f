/*
 * Creates a new answer file from the current tender document. It copies the solution's working
 * directory into a new numbered folder under TempDir/答疑列表 and points CurrentSln.WordDir at that
 * copy. It then appends a cloned template entry to the 编制答疑 list, locks the previous entry and
 * resets the 发布标书 flags. All state is shared through GEB7ServiceManager.SlnService and DataModel,
 * so the steps run in a fixed order: copy, switch directory, reload models, edit the list, save,
 * then clear the workbench cache and reinitialise add-ins.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using System;
using System.IO;
using System.Xml;

namespace DALMELIO.AnswerFile
{
    /// <summary>
    /// 新建答疑文件
    /// </summary>
    public class AnswerFileManger
    {
        public static void NewAnswerFile()
        {
            // Stops unless the tender has been generated. bool.ToString() yields "False", so the
            // stored flag must be in exactly that case to match.
            if (new Core.ViewModels.DataModel("发布标书").GetValue("是否已生成标书").Equals(false.ToString()))
            {
                Core.Controls.MessageBox.MessageInfo.ShowWarningInfo("请先签章生成招标文件，再新建答疑!");
                return;
            }
            //1.将当前标书文件copy到文件夹：答疑列表下
            string answerFileParentDir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.TempDir, "答疑列表");
            if (!Directory.Exists(answerFileParentDir))
            {
                Directory.CreateDirectory(answerFileParentDir);
            }
            // The folder number is one more than the count of existing subfolders. For example,
            // with folders 1 and 2 present, No is "3" and the new folder is 答疑列表/3.
            string No = (Directory.GetDirectories(answerFileParentDir).Length + 1).ToSafeString();
            var slnDir = new DirectoryInfo(GEB7ServiceManager.SlnService.CurrentSln.WordDir);
            string answerFileDir = Path.Combine(answerFileParentDir, No);

            foreach (var item in Directory.GetDirectories(GEB7ServiceManager.SlnService.CurrentSln.WordDir))
            {
                var dInfo = new DirectoryInfo(item);
                if (dInfo.Name.Equals("答疑列表")) continue;
                if (0 == Directory.GetDirectories(item).Length && 0 == Directory.GetFiles(item).Length)continue;
                FileHelper.CopyDirectory(item, answerFileDir);
            }
            foreach (var item in Directory.GetFiles(GEB7ServiceManager.SlnService.CurrentSln.WordDir))
            {
                string fName = Path.GetFileName(item);
                FileHelper.Copy(item, Path.Combine(answerFileDir, fName), false);
            }

            //创建答疑文件夹
            string answerFileInfo = Path.Combine(answerFileDir, "答疑文件");
            if (!Directory.Exists(answerFileInfo))
            {
                Directory.CreateDirectory(answerFileInfo);
            }
            //2.更改代码指向
            GEB7ServiceManager.SlnService.CurrentSln.WordDir = answerFileDir;
            GEB7ServiceManager.SlnService.IsAnswerFile = true;

            // Reloads the data models after WordDir and IsAnswerFile have changed, and before the
            // 编制答疑 model below is built.
            Core.ViewModels.DataModel.ReLoad();
            //3.更新工程视图／工作台目录树
            var sln = new Core.ViewModels.DataModel("编制答疑");
            XmlNode Items = sln.Node.SelectSingleNode("Template/Item").Clone();

        ((XmlElement)Items).SetAttribute("name", "答疑文件" + No);
        ((XmlElement)Items).SetAttribute("CreatTime", DateTime.Now.Year + "." + DateTime.Now.Month + "." + DateTime.Now.Day);
        ((XmlElement)Items).SetAttribute("FilePath", GEB7ServiceManager.SlnService.CurrentSln.WordDir);
        sln.Node.SelectSingleNode("答疑列表").AppendChild(Items);

            int index = No.ToInt16();
            // XPath positions start at 1, so for No "3" this selects Item[2], the entry before the
            // one just appended, and marks it non-editable. The first answer file has no
            // predecessor, so this step is skipped for it.
            if (index > 1)
            {
                index -= 1;
                XmlElement xmlElement = sln.Node.SelectSingleNode("答疑列表/Item[" + index + "]") as XmlElement;
                xmlElement.SetAttribute("isEnableEidite", false.ToString());
            }
            new Core.ViewModels.DataModel("发布标书").SetValue("是否已签章", false.ToString());
            new Core.ViewModels.DataModel("发布标书").SetValue("是否是答疑文件", true.ToString());

            GEB7ServiceManager.SlnService.CurrentSln.SaveData();

            GEB7ServiceManager.WorkBenchService.Cache.Clear();
            GEB7ServiceManager.SlnService.CurrentSln.InitAddins();
        }
    }
}
