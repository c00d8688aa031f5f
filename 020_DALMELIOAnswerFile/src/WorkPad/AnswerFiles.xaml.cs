/*
 * A user control lists the answer files recorded under an XML node path and shows the selected
 * one, with actions to add a new answer file or delete the highest-numbered one. The nested Model
 * reads each Item child into an AnswerFileModel for the tree and caches one AnswerFile viewer per
 * title in ListView. Selecting a tree node sets CurNode and raises a change on Viewer so the bound
 * view rereads it. Deletion works on numbered subfolders of the solution's temporary directory,
 * repoints the solution's WordDir, then reloads and saves data and reinitialises add-ins.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace DALMELIO.AnswerFile.WorkPad
{
    /// <summary>
    /// AnswerFiles.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerFiles : UserControl
    {
        Model model;
        public AnswerFiles()
        {
            InitializeComponent();
            model = new Model("编制答疑/答疑列表");
            this.DataContext = model;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (model != null)
            {
                AnswerFileModel selectnode = e.NewValue as AnswerFileModel;
                model.CurNode = selectnode;
                model.OnPropertyChanged("Viewer");
            }
        }

        /// <summary>
        /// Asks for confirmation first, and the deletion runs only in the confirm callback. The
        /// folder removed is the one named by the current subfolder count, so with folders 1, 2 and
        /// 3 the count 3 selects folder 3.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Core.Controls.MessageBox.MessageInfo.Question("删除该答疑文件将不可恢复,是否确认删除 ?", () =>
             {
                 string dir = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.TempDir, "答疑列表");
                 if (Directory.Exists(dir))
                 {
                     // Every open document is closed before files under the folder are removed.
                     DocumentHelper.CloseAllFile();
                     string dirindex = (Directory.GetDirectories(dir).Length).ToSafeString();
                     string curdir = Path.Combine(dir, dirindex);
                     if (Directory.Exists(curdir))
                         Directory.Delete(curdir, true);
                     System.Threading.Thread.Sleep(500);
                     ///删除后单签答疑文件夹
                     dirindex = (Directory.GetDirectories(dir).Length).ToSafeString();
                     // The count is taken again after deletion, e.g. two folders left selects
                     // folder 2, which becomes the new WordDir.
                     curdir = Path.Combine(dir, dirindex);
                     if (Directory.Exists(curdir))
                     {
                         GEB7ServiceManager.SlnService.CurrentSln.WordDir = curdir;
                         GEB7ServiceManager.SlnService.IsAnswerFile = true;
                     }
                     else
                     {
                         // With no matching numbered folder left, WordDir falls back to TempDir,
                         // which is the condition under which Model skips loading the list.
                         GEB7ServiceManager.SlnService.CurrentSln.WordDir = GEB7ServiceManager.SlnService.CurrentSln.TempDir;
                         GEB7ServiceManager.SlnService.IsAnswerFile = false;
                     }
                     // Reload, save, cache clear and add-in initialisation all run after WordDir
                     // and IsAnswerFile have been set for the remaining folder.
                     DataModel.ReLoad();
                     new DataModel("编制答疑");
                     GEB7ServiceManager.SlnService.CurrentSln.SaveData();
                     GEB7ServiceManager.WorkBenchService.Cache.Clear();
                     GEB7ServiceManager.SlnService.CurrentSln.InitAddins();
                 }
             }, null);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AnswerFileManger.NewAnswerFile();
        }

        /// <summary>
        /// View model bound as DataContext: ListView maps each answer title to its AnswerFile, and
        /// CurNode holds the tree's current selection.
        /// </summary>
        public class Model : DataModel
        {
            public Dictionary<string, AnswerFile> ListView = new Dictionary<string, AnswerFile>();
            AnswerFile _Viewer;
            List<AnswerFileModel> _nodes = new List<AnswerFileModel>();
            AnswerFileModel curNode;

            public Model(string path)
            : base(path)
            {
                // Items are read only when WordDir points somewhere other than TempDir; otherwise
                // Nodes stays empty.
                if (GEB7ServiceManager.SlnService.CurrentSln.WordDir != GEB7ServiceManager.SlnService.CurrentSln.TempDir)
                {
                    initData(path);
                }
            }
            private void initData(string path)
            {
                this.Nodes.Clear();
                if (_node != null && _node.HasChildNodes)
                {
                    int index = 0;
                    foreach (XmlNode node in _node.ChildNodes)
                    {
                        // Only Item elements advance index, so it matches the 1-based XPath
                        // position among Item siblings, e.g. the second Item becomes path/Item[2].
                        if (node.Name.Equals("Item"))
                        {
                            index++;
                            AnswerFileModel child = new AnswerFileModel(path + "/Item[" + index + "]");
                            child.Title = node.GetValue("name");
                            child.CreatTime = node.GetValue("CreatTime");
                            child.FilePath = node.GetValue("FilePath");
                            child.FileInfoPath = node.SelectSingleNode("答疑说明").GetValue("FilePath");
                            child.NodePath = path + "/Item[" + index + "]";
                            child.NodeIndex = index;
                            // Titles are the dictionary key, so when two items share a title the
                            // first one keeps its viewer.
                            if (!ListView.ContainsKey(child.Title))
                            {
                                ListView.Add(child.Title, new AnswerFile(child.NodePath));
                            }

                            ///默认选中当前项
                            if (_node.ChildNodes.Count == index)
                            {
                                // Applies only when the Item just read is the last child node,
                                // e.g. three Item children mark the third; any non-Item child
                                // raises the child count above every index, so no item is
                                // selected.
                                child.IsSelected = true;
                                curNode = child;
                            }

                            _nodes.Add(child);
                        }
                    }
                }
            }
            public AnswerFile Viewer
            {
                get
                {
                    // A new viewer is built only when none exists yet and the title is not in
                    // ListView; whenever the title is in ListView, the listed viewer replaces the
                    // cached one.
                    if (_Viewer == null && curNode != null && !ListView.ContainsKey(curNode.Title))
                    {
                        _Viewer = new AnswerFile(curNode.NodePath);
                        _Viewer.Name = curNode.Title;
                    }
                    else if (curNode != null)
                    {
                        _Viewer = ListView[curNode.Title];
                    }
                    return _Viewer;
                }
                set
                {
                    SetProperty(ref _Viewer, value);
                }
            }
            public List<AnswerFileModel> Nodes
            {
                get { return _nodes; }
                set { _nodes = value; }
            }

            /// <summary>
            /// Setting CurNode raises no notification; the selection handler raises Viewer itself.
            /// </summary>
            public AnswerFileModel CurNode
            {
                get { return curNode; }
                set { curNode = value; }
            }
        }
    }
}
