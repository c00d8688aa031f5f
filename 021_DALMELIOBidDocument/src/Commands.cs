/*
 * Builds a registry of named commands in the constructor, then serves them by name through
 * GetCommand. One command saves all files and opens a bid document pad. The other two copy a file
 * from the current solution's WordDir to a path chosen in a save dialog. Each execute body logs
 * any exception instead of rethrowing it, and each can-execute check reads a DataModel value.
 * LaunchCmd's Run has an empty body.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DALMELIO.BidDocument.WorkPad;
using DALMELIO.Core;
using DALMELIO.Core.Command;
using DALMELIO.Core.Commanding;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;


namespace DALMELIO.BidDocument
{
    public class Commands
    {
        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="name">命令名称</param>
        /// <returns></returns>
        public ICommand GetCommand(string name)
        {
            // An unknown name yields null rather than an exception, so callers must check the
            // result before using it.
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }
        /// <summary>
        /// 添加命令
        /// </summary>
        /// <param name="name">命名</param>
        /// <param name="command">命令对象</param>
        public void AddCommand(string name, ICommand command)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so adding any of the
            // three names the constructor registers fails.
            dict.Add(name, command);
        }

        /// <summary>
        /// The field is public, so code can add or replace entries directly without going through
        /// AddCommand.
        /// </summary>
        public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();

        public Commands()
        {
            this.AddCommand("查看标书", new RelayCommand((sender) =>
            {
                try
                {
                    // Files are saved on every run. A new pad is created only when the active pad
                    // is not a BidDocumentPad and the workbench cache holds no "BidDocument"
                    // entry; otherwise the command does nothing more.
                    DocumentHelper.SaveAllFile();
                    if (GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad == null || !(GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad is BidDocumentPad))
                    {
                        if (!GEB7ServiceManager.WorkBenchService.Cache.ContainsKey("BidDocument"))
                        {
                            BidDocumentPad pad = new BidDocumentPad();
                            pad.Show();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GEB7Logger.Error("查看标书:" + ex.Message + "     " + ex.InnerException);
                }
            }, () =>
            {
                // The command is enabled only when this value converts to true, for example the
                // string "True"; a null value converts to false.
                DataModel dataModel = new DataModel("签章");
                return System.Convert.ToBoolean(dataModel.GetValue("文件是否已转换"));

            }));
            AddCommand("导出工程量清单", new RelayCommand((sender) =>
            {
                try
                {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    string extension = "xml|*.xml";
                    var Model = new DataModel("浏览招标书/工程量清单");
                    // By default the source is WordDir joined with "filePath", and the dialog
                    // filter stays at xml.
                    var ExportFilename = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, Model.GetValueAsString("filePath"));
                    // A non-empty ExportPath replaces the source and derives the filter from its
                    // extension. For example, "out/list.zip" gives the source WordDir/out/list.zip
                    // and the filter ".zip|*.zip".
                    if (!string.IsNullOrEmpty(Model.GetValueAsString("ExportPath")))
                    {
                        var path = Model.GetValueAsString("ExportPath");
                        ExportFilename = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path);
                        extension = Path.GetExtension(path) + "|*" + Path.GetExtension(path);
                    }
                    // When set, "ExporExtension" overrides whatever filter the previous steps
                    // chose.
                    if (!string.IsNullOrEmpty(Model.GetValueAsString("ExporExtension")))
                    {
                        extension = Model.GetValueAsString("ExporExtension");
                    }
                    dlg.Filter = extension;
                    // This is only the suggested name; after the dialog closes, FileName holds the
                    // path the user picked.
                    dlg.FileName = "工程量清单";
                    if (dlg.ShowDialog() == true)
                    {
                        // If the source file does not exist, nothing is copied and no message is
                        // shown.
                        if (File.Exists(ExportFilename))
                        {
                            // File.Copy without overwrite throws if the target exists, so any file
                            // already at the chosen path is deleted first, unless it is the source itself.
                            bool samePath = string.Equals(Path.GetFullPath(ExportFilename), Path.GetFullPath(dlg.FileName), System.StringComparison.OrdinalIgnoreCase);
                            if (!samePath && File.Exists(dlg.FileName))
                            {
                                File.Delete(dlg.FileName);
                            }
                            if (!samePath)
                                File.Copy(ExportFilename, dlg.FileName);
                            // The success message also appears when the chosen path is the source
                            // itself and nothing was copied.
                            DALMELIO.Core.Controls.MessageBox.MessageInfo.Success("导出工程量清单成功！");
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GEB7Logger.Error("导出工程量清单:" + ex.Message + "     " + ex.InnerException);
                }
            }, () =>
            {
                // Enabled only while a "清单" node exists in the data model.
                var  Model = new DataModel("清单");
                return (Model.Node != null);
            }));

            AddCommand("导出招标文件", new RelayCommand((sender) =>
            {
                try
                {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "pdf|*.pdf";
                    dlg.FileName = "招标文件";
                    // Unlike the list export, the dialog opens before the model is read. The
                    // filter is always pdf, and ExportPath changes only the source path.
                    if (dlg.ShowDialog() == true)
                    {
                        var Model = new DataModel("浏览招标书/招标文件");
                        var ExportFilename = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, Model.GetValueAsString("filePath"));
                        if (!string.IsNullOrEmpty(Model.GetValueAsString("ExportPath")))
                        {
                            var path = Model.GetValueAsString("ExportPath");
                            ExportFilename = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, path);
                        }
                        if (File.Exists(ExportFilename))
                        {
                            bool samePath = string.Equals(Path.GetFullPath(ExportFilename), Path.GetFullPath(dlg.FileName), System.StringComparison.OrdinalIgnoreCase);
                            if (!samePath && File.Exists(dlg.FileName))
                            {
                                File.Delete(dlg.FileName);
                            }
                            if (!samePath)
                                File.Copy(ExportFilename, dlg.FileName);
                            DALMELIO.Core.Controls.MessageBox.MessageInfo.Success("导出招标文件成功！");
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GEB7Logger.Error("导出招标文件:" + ex.Message + "     " + ex.InnerException);
                }
            }, () =>
            {
                // This command is always enabled.
                return true;
            }));
        }
    }

   

    /// <summary>
    /// Run has an empty body, so executing this command has no effect.
    /// </summary>
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
        }
    }
}
