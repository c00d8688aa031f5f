/*
 * Keeps named commands for this module and registers import handlers by file extension. Commands
 * stores one ICommand per name. Its constructor adds "抽取清单", which opens the Selecter pad only
 * when a file exists under the solution's Word directory; that file is named by the "数据" value of
 * the "清单抽取" model. LaunchCmd maps extension keys to import handler instances through
 * ImportHelper.
 */
using DALMELIO.Core.Commanding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DALMELIO.Core.Controls.MessageBox;
using static DALMELIO.Core.GEB7ServiceManager;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.BQItem2
{
    public class Commands
    {
        public Dictionary<String, ICommand> dict = new Dictionary<String, ICommand>();
        /// <summary>
        /// Returns null rather than throwing when no command is registered under the name.
        /// </summary>
        public ICommand GetCommand(String name)
        {
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the name is already present, so each name can
        /// be registered only once.
        /// </summary>
        public void AddCommand(String name, ICommand command)
        {
            dict.Add(name, command);
        }

        public Commands()
        {
            AddCommand("抽取清单", new RelayCommand((sender) =>
            {
                var model = new Core.ViewModels.DataModel("清单抽取");
                var path = Path.Combine(SlnService.CurrentSln.WordDir, System.TypeExtension.ToSafeString(model.GetValue("数据")));
                if (File.Exists(path))
                {
                    WorkBenchService.ActiveWorkbenchPad = new WorkPad.Selecter();
                    return;
                }
                MessageInfo.ShowFailInfo("请先导入清单后，再进行抽取！");
            }, () =>
            {
                // CanExecute builds the same path and also requires the model's "Visible" value to
                // be true, so the command stays disabled until the file exists.
                var model = new Core.ViewModels.DataModel("清单抽取");
                var path = Path.Combine(SlnService.CurrentSln.WordDir, System.TypeExtension.ToSafeString(model.GetValue("数据")));
                if (System.TypeExtension.ToSafeBoolean(model.GetValue("Visible")) && File.Exists(path))
                {
                    return true;
                }
                return false;
            }));
        }
    }

    public class LaunchCmd : Core.Command.CommonCommand
    {
        public override void Run()
        {
            Core.Util.ImportHelper.AddProvider("XML", new Command.XmlImportHandleProvider());
            Core.Util.ImportHelper.AddProvider("DOC", new Command.DocImportHandleProvider());
            // DOC and DOCX use the same handler type, and each key gets its own instance.
            Core.Util.ImportHelper.AddProvider("DOCX", new Command.DocImportHandleProvider());
            Core.Util.ImportHelper.AddProvider("PDF", new Command.PdfImportHandleProvider());
            Core.Util.ImportHelper.AddProvider("ZIP", new Command.ZipImportHandleProvider());
        }
    }
}
