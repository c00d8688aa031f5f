/*
 * Shows and replaces the explanation document of one answer file. The Model reads a relative
 * FilePath from its node, and AnswerFileInfoView opens that file from AnswerListDir through
 * DocumentHelper whenever the view is read. button_Click lets the user pick a pdf, doc or docx and
 * removes the previous copy. It then copies or converts the pick into the current WordDir's 答疑文件
 * folder, records the new relative path and import flag in the node, and raises AnswerFileInfoView
 * so the viewer reloads.
 */
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.AnswerFile.WorkPad
{
    public partial class AnswerFileInfo : System.Windows.Controls.UserControl
    {
        public class Model : DataModel
        {
            public Model(string path) : base(path)
            {
                NodePath = path;
                FilePath = Node.GetValue("FilePath");
            }
            /// <summary>
            /// 文件路径
            /// </summary>
            public string FilePath { get; set; }
            bool isEnableEidite;
            public bool IsEnableEidite
            {
                get
                {
                    // Read from the parent node's isEnableEidite attribute on every get, so
                    // neither the stored field nor the setter decides the returned value.
                    isEnableEidite = GetValue("../@isEnableEidite").ToSafeBoolean();
                    return isEnableEidite;
                }
                set
                {
                    SetProperty(ref isEnableEidite, value, "IsEnableEidite");
                }
            }


            private string btnText = "导入答疑说明";
            public string BtnText
            {
                get
                {
                    return btnText;
                }
                set { SetProperty(ref btnText, value, "BtnText"); }
            }

            /// <summary>
            /// 节点路径
            /// </summary>
            public string NodePath { get; set; }

            public string curName { get; set; }


            UserControl answerFileInfoView;
            /// <summary>
            /// 加载答疑说明文件视图
            /// </summary>
            public UserControl AnswerFileInfoView
            {
                get
                {

                    // FilePath is relative, e.g. "3\答疑文件\a.pdf", and is joined to AnswerListDir.
                    // If the file is missing, the last view is returned, which is null before any
                    // load.
                    string fileInfoPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.AnswerListDir, FilePath);
                    if (!File.Exists(fileInfoPath)) return answerFileInfoView;

                    // Every read reopens the document and switches the button caption to the
                    // re-import text.
                    answerFileInfoView = DocumentHelper.OpenFile(fileInfoPath, null);
                    BtnText = "重新导入答疑说明";

                    return answerFileInfoView;
                }
                set { SetProperty(ref answerFileInfoView, value, "AnswerFileInfoView"); }
            }
        }
        #region Init
        public Model model;
        /// <summary>
        /// 工程视图聚焦
        /// </summary>
        /// <param name="_NodePath"></param>
        public AnswerFileInfo(string _NodePath)
        {
            InitializeComponent();
            model = new Model(_NodePath);
            DataContext = model;
        }




        /// <summary>
        /// 导入答疑文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "答疑说明文件|*.pdf;*.doc;*.docx";
            if (dialog.ShowDialog() == true)
            {
                string FullName = "";
                // Once a file has been imported, its path is rebuilt under AnswerListDir from the
                // stored FilePath; otherwise FilePath is resolved against WordDir.
                if (Convert.ToBoolean(model.GetValue("是否导入", "AnswerFileInfoView")))
                {
                    model.FilePath = model.GetValue("FilePath").ToSafeString();
                    FullName = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.AnswerListDir, model.FilePath);
                }
                else
                {
                    FullName = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, model.FilePath);
                }
                if (File.Exists(FullName))
                {
                    // The old document is closed and given 200 ms before deletion, so the file is
                    // no longer held open when it is deleted.
                    DocumentHelper.CloseFile(FullName);
                    Thread.Sleep(200);
                    File.Delete(FullName);
                }

                string FileInfoExtension = Path.GetExtension(dialog.FileName);//pdf
                string FullNameInfoExtension = Path.GetExtension(FullName);//doc、docx或pdf
                // pdf and docx picks are copied as they are. The target keeps its name but takes
                // the picked extension, e.g. a.doc with a .pdf pick becomes a.pdf.
                if (FileInfoExtension.ToLower().Equals(".pdf") || FileInfoExtension.ToLower().Equals(".docx"))
                {
                    FullName = FullName.Replace(FullNameInfoExtension, FileInfoExtension);
                    if (File.Exists(FullName))
                    {
                        DocumentHelper.CloseFile(FullName);
                        File.Delete(FullName);
                    }

                    // File.Copy throws if the folder is missing or the target already exists,
                    // which is why the target is deleted above and the folder is checked here.
                    if (!Directory.Exists(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "答疑文件")))
                        Directory.CreateDirectory(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "答疑文件"));

                    File.Copy(dialog.FileName, FullName);
                }
                else
                {
                    // A doc pick is saved through DocumentHelper.SaveAs. A pdf target name is
                    // first changed to docx, with the whole path lower-cased, e.g. a.pdf becomes
                    // a.docx.
                    if (FullNameInfoExtension.ToLower().Equals(".pdf"))
                    {
                        FullName = FullName.ToLower().Replace("pdf", "docx");
                    }
                    DocumentHelper.SaveAs(dialog.FileName, FullName);
                }
                // The node is updated only if the target file now exists, so a failed copy or
                // conversion leaves it unchanged.
                if (File.Exists(FullName))
                {
                    DocumentHelper.CloseFile(FullName);
                    DocumentHelper.CloseFile(dialog.FileName);

                    string cutDir = Path.GetFileName(GEB7ServiceManager.SlnService.CurrentSln.WordDir);
                    // Builds the relative path that the view getter joins to AnswerListDir: the
                    // last folder of WordDir, then 答疑文件, then the file name. For example, a
                    // WordDir ending in 3 gives "3\答疑文件\a.pdf".
                    model.FilePath = Path.Combine( cutDir , "答疑文件", Path.GetFileName(FullName));

                    model.SetValue("FilePath", model.FilePath, false);
                    model.SetValue("是否导入", true, false);
                    model.OnPropertyChanged("AnswerFileInfoView");
                    // Clears the 签章/文件是否已转换 flag after a new document is imported.
                    new DataModel("签章/文件是否已转换").SetValue("Value", false.ToString(), false);
                }
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Raising AnswerFileInfoView on load makes the binding re-read the getter, which opens
            // the stored file.
            if (model != null)
            {
                model.OnPropertyChanged("AnswerFileInfoView");
            }
        }

        #endregion

    }
}
