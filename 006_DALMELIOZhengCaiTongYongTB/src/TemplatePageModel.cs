/*
 * Drives a page that shows a tree of template nodes next to the document of whichever node is
 * selected. The model listens to its own PropertyChanged event. When SelectedNode changes, it sets
 * the toolbar flags and loads that node's HTML page or PDF into Document. Commands built in the
 * constructor let the user preview, import a Word or PDF file over a node, export its Word
 * template, add child or sibling nodes from a file, rename, delete nodes with their files, and
 * reorder siblings. File work for imports and additions runs inside a ProgressBarTasker callback,
 * while viewer reloads and tree additions are handed to the UI dispatcher. Root nodes are those
 * whose NodePID is "-1"; at root level, moves, deletes and sibling inserts use Model.Current.响应文件
 * instead of DocTree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DALMELIO.Framework;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// View model for the template page; each public property raises PropertyChanged only when its
    /// value actually changes, so re-assigning the same value triggers neither bindings nor the
    /// SelectedNode handler.
    /// </summary>
    public class TemplatePageModel : WpfPageModel
    {
        #region 属性
        /// <summary>
        /// Tree shown in the view, set from the constructor argument. ID lookups (GetNodeByID,
        /// GetNewID) search this collection, while root-level moves, deletes and sibling inserts
        /// work on Model.Current.响应文件.
        /// </summary>
        public ObservableCollection<TemplateNode> DocTree
        {
            get
            {
                return this._DocTree;
            }
            set
            {
                // Equals(object, object) treats two nulls as equal and otherwise calls the
                // instance Equals, so assigning the same collection again raises nothing.
                if (!Equals(this._DocTree, value))
                {
                    this._DocTree = value;
                    this.RaisePropertyChanged("DocTree");
                }
            }
        }
        /// <summary>
        /// Hidden from the debugger's variable view so each value shows once, under its property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<TemplateNode> _DocTree;

        /// <summary>
        /// Viewer control for the current node, built by OpenDocument; the delete handler sets it
        /// to null first so the viewer lets go of files that are about to be removed.
        /// </summary>
        public UserControl Document
        {
            get
            {
                return this._Document;
            }
            set
            {
                if (!Equals(this._Document, value))
                {
                    this._Document = value;
                    this.RaisePropertyChanged("Document");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UserControl _Document;

        /// <summary>
        /// Setting this fires TemplatePageModel_PropertyChanged, which updates the toolbar flags
        /// and opens the node's document; every command handler reads it and throws a user-facing
        /// error when it is null.
        /// </summary>
        public TemplateNode SelectedNode
        {
            get
            {
                return this._SelectedNode;
            }
            set
            {
                if (!Equals(this._SelectedNode, value))
                {
                    this._SelectedNode = value;
                    // The string "SelectedNode" is exactly what TemplatePageModel_PropertyChanged
                    // tests for, so it must stay in step with the property name.
                    this.RaisePropertyChanged("SelectedNode");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TemplateNode _SelectedNode;

        /// <summary>
        /// Command properties are assigned once in the constructor, each wrapping one private
        /// handler below.
        /// </summary>
        public RelayCommand PreviewCommand
        {
            get
            {
                return this._PreviewCommand;
            }
            set
            {
                if (!Equals(this._PreviewCommand, value))
                {
                    this._PreviewCommand = value;
                    this.RaisePropertyChanged("PreviewCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _PreviewCommand;

        public RelayCommand ImportFileCommand
        {
            get
            {
                return this._ImportFileCommand;
            }
            set
            {
                if (!Equals(this._ImportFileCommand, value))
                {
                    this._ImportFileCommand = value;
                    this.RaisePropertyChanged("ImportFileCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _ImportFileCommand;

        public RelayCommand ExportTemplateCommand
        {
            get
            {
                return this._ExportTemplateCommand;
            }
            set
            {
                if (!Equals(this._ExportTemplateCommand, value))
                {
                    this._ExportTemplateCommand = value;
                    this.RaisePropertyChanged("ExportTemplateCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _ExportTemplateCommand;

        public RelayCommand DeleteNodeCommand
        {
            get
            {
                return this._DeleteNodeCommand;
            }
            set
            {
                if (!Equals(this._DeleteNodeCommand, value))
                {
                    this._DeleteNodeCommand = value;
                    this.RaisePropertyChanged("DeleteNodeCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _DeleteNodeCommand;

        public RelayCommand InsertChdNodeCommand
        {
            get
            {
                return this._insertChdNodeCommand;
            }
            set
            {
                if (!Equals(this._insertChdNodeCommand, value))
                {
                    this._insertChdNodeCommand = value;
                    this.RaisePropertyChanged("InsertChdNodeCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _insertChdNodeCommand;
        public RelayCommand InsertNodeCommand
        {
            get
            {
                return this._insertNodeCommand;
            }
            set
            {
                if (!Equals(this._insertNodeCommand, value))
                {
                    this._insertNodeCommand = value;
                    this.RaisePropertyChanged("InsertNodeCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _insertNodeCommand;
        public RelayCommand ReNameNodeCommand
        {
            get
            {
                return this._reNameNodeCommand;
            }
            set
            {
                if (!Equals(this._reNameNodeCommand, value))
                {
                    this._reNameNodeCommand = value;
                    this.RaisePropertyChanged("ReNameNodeCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _reNameNodeCommand;
        public RelayCommand MoveUpCommand
        {
            get
            {
                return this._moveUpCommand;
            }
            set
            {
                if (!Equals(this._moveUpCommand, value))
                {
                    this._moveUpCommand = value;
                    this.RaisePropertyChanged("MoveUpCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _moveUpCommand;
        public RelayCommand MoveDownCommand
        {
            get
            {
                return this._moveDownCommand;
            }
            set
            {
                if (!Equals(this._moveDownCommand, value))
                {
                    this._moveDownCommand = value;
                    this.RaisePropertyChanged("MoveDownCommand");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand _moveDownCommand;



        /// <summary>
        /// Toolbar flags recomputed whenever SelectedNode changes; see
        /// TemplatePageModel_PropertyChanged.
        /// </summary>
        public bool PreviewVisibility
        {
            get
            {
                return this._PreviewVisibility;
            }
            set
            {
                if (this._PreviewVisibility != value)
                {
                    this._PreviewVisibility = value;
                    this.RaisePropertyChanged("PreviewVisibility");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _PreviewVisibility;

        public bool ImportVisibility
        {
            get
            {
                return this._ImportVisibility;
            }
            set
            {
                if (this._ImportVisibility != value)
                {
                    this._ImportVisibility = value;
                    this.RaisePropertyChanged("ImportVisibility");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ImportVisibility;

        public bool ExportVisibility
        {
            get
            {
                return this._ExportVisibility;
            }
            set
            {
                if (this._ExportVisibility != value)
                {
                    this._ExportVisibility = value;
                    this.RaisePropertyChanged("ExportVisibility");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ExportVisibility;

        /// <summary>
        /// Toolbar height: 40 when any tool applies to the selected node, 0 to collapse the bar.
        /// </summary>
        public double ToolsHeight
        {
            get
            {
                return this._ToolsHeight;
            }
            set
            {
                if (this._ToolsHeight != value)
                {
                    this._ToolsHeight = value;
                    this.RaisePropertyChanged("ToolsHeight");
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _ToolsHeight;

        #endregion

        #region 构造
        /// <summary>
        /// Takes the tree to show, marks its first root selected if there is one, then wires the
        /// handler and the commands. The whole body shares one try, so a null tree makes Count
        /// throw before any command is created; the error is logged and shown, and the commands
        /// stay null.
        /// </summary>
        public TemplatePageModel(ObservableCollection<TemplateNode> tree)
            : base()
        {
            try
            {
                this.DocTree = tree;
                if (this.DocTree.Count > 0)
                    this.DocTree[0].IsSelected = true;
                // Subscribed before the commands are built; from here on every change of
                // SelectedNode recomputes the toolbar and opens a document.
                this.PropertyChanged += new PropertyChangedEventHandler(this.TemplatePageModel_PropertyChanged);
                this.PreviewCommand = new RelayCommand(this.PreviewHanlder);
                this.ImportFileCommand = new RelayCommand(this.ImportFileHandler);
                this.ExportTemplateCommand = new RelayCommand(this.ExportTemplateHandler);
                this.DeleteNodeCommand = new RelayCommand(this.DeleteNodeHandler);
                this.ReNameNodeCommand = new RelayCommand(this.ReNameNodeHandler);
                this.InsertChdNodeCommand = new RelayCommand(this.InsertChdNodeHandler);
                this.InsertNodeCommand = new RelayCommand(this.InsertNodeHandler);
                this.MoveUpCommand = new RelayCommand(this.MoveUpHandler);
                this.MoveDownCommand = new RelayCommand(this.MoveDownHandler);

            }
            catch (Exception ex)
            {
                // Constructor errors are both logged and shown to the user, unlike errors in the
                // selection handler.
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo(ex.Message);
            }
        }

        #endregion

        #region 事件
        /// <summary>
        /// Reacts to the model's own property changes, acting only on SelectedNode. Errors here are
        /// logged but not shown to the user.
        /// </summary>
        private void TemplatePageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "SelectedNode")
                {
                    // Preview applies only to HTML nodes and only while ServiceManager.IsDebug is
                    // set; import and export share the CanUpdate rule.
                    this.PreviewVisibility = this.SelectedNode.IsHtml() && ServiceManager.IsDebug;
                    this.ImportVisibility = this.SelectedNode.CanUpdate();
                    this.ExportVisibility = this.SelectedNode.CanUpdate();
                    // Worked case: a node that is not HTML, has CanUpdate false but Delete true
                    // gives all three visibility flags false yet still a height of 40, so the
                    // delete button stays reachable.
                    this.ToolsHeight = (this.PreviewVisibility || this.ImportVisibility || this.ExportVisibility
                        || this.SelectedNode.InsertChdNode || this.SelectedNode.InsertNode
                        || this.SelectedNode.Delete) ? 40 : 0;

                    // The flags are set before opening, so the toolbar matches the new node even
                    // when opening fails; OpenDocument catches and reports its own errors.
                    this.OpenDocument(this.SelectedNode);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
        #endregion

        #region 预览
        /// <summary>
        /// Renders the selected HTML node with its PageModel into a PDF and opens that PDF through
        /// Process.Start, which uses the program associated with the file; for any other node type
        /// it does nothing.
        /// </summary>
        private void PreviewHanlder(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (this.SelectedNode.IsHtml())//Html
                {
                    // A fresh GUID name per call, so repeated previews never collide with a PDF
                    // still open from an earlier one; the files stay in the temp folder.
                    string pdfpath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
                    HtmlHelper.SaveHtmlToPDF(this.SelectedNode.FilePath(), this.SelectedNode.PageModel, pdfpath);
                    Process.Start(pdfpath);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("预览失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 导入文件
        /// <summary>
        /// Replaces the selected node's user file with a Word or PDF file the user picks. The null
        /// check and the dialog run on the calling thread; validation, conversion and copying run
        /// inside the ProgressBarTasker callback, which reloads the viewer through the dispatcher.
        /// </summary>
        private void ImportFileHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                OpenFileDialog dialog = new OpenFileDialog();
                // The same pattern serves as label and filter, e.g. UserFileExt "*.docx;*.pdf"
                // gives 文件(*.docx;*.pdf)|*.docx;*.pdf.
                dialog.Filter = string.Format("文件({0})|{0}", this.SelectedNode.UserFileExt);
                bool? dialogresult = dialog.ShowDialog();
                // ShowDialog returns null or false when the user cancels, and nothing is changed
                // then.
                if (!dialogresult.HasValue || !dialogresult.Value)
                    return;

                var source = dialog.FileName;

                //异步后台执行
                var pbar = new ProgressBarTasker("导入文件", 10) { ConsumingTime = Path.GetExtension(source) == FileExt.PDF ? 3 : 10 };
                // The progress estimate set just above is 3 when the source extension equals
                // FileExt.PDF and 10 otherwise. The callback catches and reports its own errors,
                // so the outer catch only sees failures from before it starts.
                pbar.StartAsync(() =>
                {
                    try
                    {
                        // Progress steps are fixed: 20 before the file work, 90 after it, 100 once
                        // the viewer is reloaded.
                        pbar.Percent = 20;
                        string userfiledir = this.SelectedNode.UserFileDir();
                        if (!Directory.Exists(userfiledir)) Directory.CreateDirectory(userfiledir); //创建附件文件夹
                        // The target always uses the node's own File name, so each import
                        // overwrites the previous one instead of adding another file.
                        string target = Path.Combine(userfiledir, this.SelectedNode.File);
                        // The old file may still be open in the viewer; it is closed first so it
                        // can be overwritten.
                        DocumentHelper.ClosePDF(target);//释放文件占用

                        try
                        {
                            // Word sources are checked, converted into a PDF at target, and the
                            // original docx is kept beside it; the export handler's fallback looks
                            // for that docx beside the user file.
                            if (DocumentHelper.IsType(source, FileExt.DOCX))//Word
                            {
                                if (!DocumentHelper.IsWord(source))
                                    throw new Exception("文件被其他软件占用或者不是有效的docx格式！");
                                WordHelper.WordSaveToPDF(source, target, true);//生成PDF文件
                                DocumentHelper.FileCopy(source, target.TrimEnd(FileExt.PDF) + FileExt.DOCX);//复制docx文件到指定位置
                            }
                            else if (DocumentHelper.IsType(source, FileExt.PDF))//PDF
                            {
                                // PDF sources must be valid and must carry no signature; they are
                                // copied unchanged.
                                if (!PDFHelper.IsPDF(source))
                                    throw new Exception("不是有效的PDF文件！");
                                if (DocumentHelper.isSignature(source))
                                    throw new Exception("文件中检测到签章！");
                                DocumentHelper.FileCopy(source, target);//复制PDF文件到指定位置
                            }
                            else
                            {
                                // Any other extension stops the import; the finally block below
                                // still fires the file-changed event and reloads the viewer.
                                throw new Exception($"不支持的文件类型[{Path.GetExtension(source)}]");
                            }

                            //清空再赋值，刷新页面显示
                            this.SelectedNode.UserFile = "";
                            this.SelectedNode.UserFile = this.SelectedNode.File;
                        }
                        finally
                        {
                            // Runs even when a check threw: the file-changed event fires and the
                            // viewer reopens whatever is now on disk before the exception reaches
                            // the catch below.
                            pbar.Percent = 90;
                            Model.Current.RaiseFileChanged();
                            // Invoke blocks until the UI thread has rebuilt Document, since the
                            // viewer control belongs to that thread; only then is progress set to
                            // 100.
                            Application.Current.Dispatcher.Invoke(() => 
                            { 
                                this.OpenDocument(this.SelectedNode);
                            });
                            pbar.Percent = 100;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Import failures inside the callback are reported here with the 导入失败
                        // prefix, not by the outer catch.
                        ServiceManager.LoggerFacade.Error(ex);
                        GMessageHelper.ShowWarningInfo("导入失败，原因：" + ex.Message);
                    }
                }, false);

            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("导入附件失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 导出范本
        /// <summary>
        /// Copies the selected node's Word template to a place the user picks. The docx beside the
        /// node's FilePath is preferred; if it is absent, the docx stored beside its imported user
        /// file is used; if neither exists the export stops with an error before any dialog opens.
        /// </summary>
        private void ExportTemplateHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                string source = this.SelectedNode.FilePath().TrimEnd(FileExt.PDF) + FileExt.DOCX;
                if (!File.Exists(source))
                {
                    source = this.SelectedNode.UserFilePath().TrimEnd(FileExt.PDF) + FileExt.DOCX;
                    if (!File.Exists(source))
                        throw new Exception($"当前文件不存在Word类型的模板文件！");
                }

                SaveFileDialog dialog = new SaveFileDialog();
                // Defaults to the desktop and to a file named after the node's BookMark followed
                // by FileExt.DOCX.
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                dialog.Filter = "范本文件(*.docx)|*.docx";
                dialog.FileName = this.SelectedNode.BookMark + FileExt.DOCX;
                bool? dialogresult = dialog.ShowDialog();
                if (!dialogresult.HasValue || !dialogresult.Value)
                    return;

                // Copies from whichever source was found; success is reported only after the copy
                // returns, and a cancelled dialog copies nothing.
                DocumentHelper.FileCopy(source, dialog.FileName);

                GMessageHelper.Success("文件导出成功");
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("导出失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 删除树节点
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="Node"></param>
        private void DelFile(TemplateNode Node)
        {
            // Removes up to four files for one node: the imported user file and its docx twin,
            // then the node's own File under FileDir and its docx twin. Each path is checked with
            // File.Exists first, so missing files are skipped without error.
            if (Node.HasUserFile())
            {
                string uploadfiledir = Node.UserFileDir();
                string UploadFile = Path.Combine(uploadfiledir, Node.UserFile);
                if (File.Exists(UploadFile))
                {
                    // The PDF may be open in the viewer, so it is closed before deletion; the docx
                    // twins are deleted directly.
                    DocumentHelper.ClosePDF(UploadFile);//释放文件占用
                    DocumentHelper.FileDelete(UploadFile);
                }
                // Path.ChangeExtension swaps only the last extension, e.g. dir\abc.pdf becomes
                // dir\abc with FileExt.DOCX as its extension, the same name the import and add
                // handlers give the copied docx.
                var uploadworddoc = Path.ChangeExtension(UploadFile, FileExt.DOCX);
                if (File.Exists(uploadworddoc))
                {
                    DocumentHelper.FileDelete(uploadworddoc);
                }
            }
            // The node's own File is deleted as well, for every node removed through this method.
            string filedir = Node.FileDir();
            string File2 = Path.Combine(filedir, Node.File);
            if (File.Exists(File2))
            {
                DocumentHelper.ClosePDF(File2);//释放文件占用
                DocumentHelper.FileDelete(File2);
            }
            var worddoc = Path.ChangeExtension(File2, FileExt.DOCX);
            if (File.Exists(worddoc))
            {
                DocumentHelper.FileDelete(worddoc);
            }
        }
        /// <summary>
        /// 删除节点及其下子节点
        /// </summary>
        /// <param name="Node"></param>
        /// <param name="PNodeChildList"></param>
        private void DeleteNodeAndChilNode(TemplateNode Node, ObservableCollection<TemplateNode> PNodeChildList)
        {
            // A null node or a null list means nothing to do. Children are removed first, so every
            // descendant's files and entries are gone before the node itself leaves its parent
            // list.
            if (Node != null && PNodeChildList != null)
            {
                if (Node.ChildNodes.Count > 0)
                {
                    // Counts down because each recursive call removes that child from
                    // Node.ChildNodes; counting up would shift later children into the freed index
                    // and skip them. With three children, indices 2, 1 and 0 are removed in turn.
                    for (int i = (Node.ChildNodes.Count - 1); i >= 0; i--)
                    {
                        DeleteNodeAndChilNode(Node.ChildNodes[i], Node.ChildNodes);
                    }
                }
                //删除文件
                DelFile(Node);
                //删除树节点
                PNodeChildList.Remove(Node);
            }
        }
        /// <summary>
        /// 删除按钮
        /// </summary>
        /// <param name="sender"></param>
        private void DeleteNodeHandler(object sender)
        {
            // Only the selected node's Delete flag is checked, and it is checked before the
            // confirmation, so protected nodes never ask; descendants are removed with the node
            // whatever their own flags say.
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (!this.SelectedNode.Delete) throw new Exception("此节点不可删除");
                if (GMessageHelper.Question("您确定要删除选中节点吗？"))
                {
                    // Clears the viewer first so the displayed PDF is released before DelFile
                    // deletes it.
                    this.Document = null;
                    TemplateNode p=null;
                    // NodePID "-1" marks a root node, whose list is Model.Current.响应文件; any other
                    // node is removed from its parent's ChildNodes.
                    if (this.SelectedNode.NodePID == "-1")
                    {
                        this.DeleteNodeAndChilNode(this.SelectedNode, Model.Current.响应文件);
                        
                    }
                    else
                    {
                        // The parent is looked up by ID in DocTree; if none matches, nothing is
                        // deleted and no message is shown.
                        p = GetNodeByID(this.SelectedNode.NodePID);
                        if (p != null)
                        {
                            this.DeleteNodeAndChilNode(this.SelectedNode, p.ChildNodes);
                        }
                    }
                   
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("删除失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 添加树节点
        /// <summary>
        /// Returns the largest numeric NodeID in Node's subtree, with PrentID as the starting
        /// maximum. Each child's ID is compared first, then its own subtree is searched with the
        /// running maximum. IDs that do not parse as int are skipped. Example: start "4", children
        /// "7" and "5", and grandchild "9" under "5": 7 beats 4, 5 does not, then 9 beats 7, giving
        /// "9".
        /// </summary>
        public string GetNodeID(TemplateNode Node, string PrentID)
        {
            //找出最大ID
            string max = PrentID;
            int maxid=0;
            int nodeid = 0;
            string strnodeid = "0";
            if (Node.ChildNodes.Count > 0)
            {
                foreach (TemplateNode node in Node.ChildNodes)
                {
                    strnodeid = node.NodeID;
                    if (int.TryParse(strnodeid, out nodeid) && int.TryParse(max, out maxid))
                    {
                        if (nodeid > maxid) max = strnodeid;
                    }
                    max = GetNodeID(node, max);
                }
            }
            return max;
        }
        /// <summary>
        /// Produces the next free ID, one more than the largest numeric NodeID anywhere in DocTree,
        /// roots included. Example: roots "1" and "3" with "5" under "1": the maximum rises 0, 1, 5
        /// and stays at 5 for root 3, giving "6". An empty tree gives "1".
        /// </summary>
        private string GetNewID()
        {
            //找出最大ID
            string max = "0";
            string nodeid = "0";
            int maxid=0;
            int nodeidInt = 0;
            if (this.DocTree.Count > 0)
            {
                foreach (TemplateNode node in this.DocTree)
                {
                    nodeid = node.NodeID;
                    if (int.TryParse(max, out maxid) && int.TryParse(nodeid, out nodeidInt))
                    {
                        if (maxid < nodeidInt) max = nodeid;
                    }
                    max = GetNodeID(node, max);
                }
            }
            if (int.TryParse(max, out maxid))
            {
                maxid += 1;
                max = maxid.ToString();
            }
            return max;
        }
        //根据ID获取树节点
        private TemplateNode GetNodeByID(TemplateNode Node,string Nodeid)
        {
            // Depth-first pre-order search of Node's descendants; Node itself is not compared. The
            // first match wins, so with duplicate IDs the one reached earlier is returned, and
            // null is returned when none matches.
            TemplateNode result = null;
            if (Node.ChildNodes.Count > 0)
            {
                foreach (TemplateNode node in Node.ChildNodes)
                {
                    if (node.NodeID == Nodeid) return node;
                    result = GetNodeByID(node, Nodeid);
                    if (result != null) return result;
                }
            }
            return result;
        }
        //根据ID获取树节点
       private TemplateNode GetNodeByID(string Nodeid)
        {
            // The same search over every root of DocTree, comparing each root before its subtree;
            // it returns null for an empty tree or an unknown ID.
            TemplateNode result = null;
            if (this.DocTree.Count > 0)
            {
                foreach (TemplateNode node in this.DocTree)
                {
                    if (node.NodeID == Nodeid) return node;
                    result = GetNodeByID(node, Nodeid);
                    if (result != null) return result;
                }
            }
            return result;
        }
        //重命名树节点
        private void ReNameNodeHandler(object sender)
        {
            // Opens the rename dialog over the main window with a background overlay; the new name
            // comes back through the dialog's OnSaved event, handled by ReName_Hanlder.
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                try
                {
                    // The overlay is shown while the dialog is open and cleared in finally, even
                    // when the dialog throws.
                    ServiceManager.WorkBenchService.PoppedUpPad = new MessageBackground();
                    frmReName dlg = new frmReName("导入附件重命名", this.SelectedNode.BookMark);
                    // Removing before adding leaves exactly one subscription to ReName_Hanlder.
                    dlg.OnSaved -= this.ReName_Hanlder;
                    dlg.OnSaved += this.ReName_Hanlder;
                    dlg.Owner = ServiceManager.MainWindow;
                    // Sized to the main window's rendered size and placed at 0,0.
                    dlg.Width = dlg.Owner.RenderSize.Width;
                    dlg.Height = dlg.Owner.RenderSize.Height;
                    dlg.Left = 0;
                    dlg.Top = 0;
                    dlg.ShowDialog();
                }
                finally
                {
                    ServiceManager.WorkBenchService.PoppedUpPad = null;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("新增失败，原因：" + ex.Message);
            }
        }
        /// <summary>
        /// Handler for OnSaved: copies the dialog's _NewName into BookMark. Only the label changes;
        /// File and UserFile keep their names on disk.
        /// </summary>
        private void ReName_Hanlder(object sender, EventArgs e)
        {
            if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
            string NewName = (sender as frmReName)._NewName;
            this.SelectedNode.BookMark = NewName;

        }
        /// <summary>
        /// Adds a new child under the selected node from a Word or PDF file the user picks. The
        /// flag, dialog and extension checks run first; then file work and node creation run inside
        /// the ProgressBarTasker callback.
        /// </summary>
        private void InsertChdNodeHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (this.SelectedNode.InsertChdNode==false) throw new Exception("此节点不可添加");
                OpenFileDialog dialog = new OpenFileDialog();
                string exts = this.SelectedNode.AddNodeFileExt;
                // An empty AddNodeFileExt falls back to Word and PDF patterns.
                if(string.IsNullOrEmpty(exts))
                    exts = "*.docx;*.pdf";
                dialog.Filter = $"文件({exts})|{exts}";
                bool? dialogresult = dialog.ShowDialog();
                if (!dialogresult.HasValue || !dialogresult.Value)
                    return;

                var source = dialog.FileName;
                var ext = Path.GetExtension(source);
                // Case-insensitive substring test against the pattern list, e.g. C:\a.PDF gives
                // ".PDF", lowered to ".pdf", which "*.docx;*.pdf" contains.
                if(!exts.ToLower().Contains(ext.ToLower()))
                    throw new Exception($"不支持的文件类型[{ext}]");

                //异步后台执行
                var pbar = new ProgressBarTasker("添加文件", 10) { ConsumingTime = Path.GetExtension(source) == FileExt.PDF ? 3 : 10 };
                pbar.StartAsync(() =>
                {
                    try
                    {
                        pbar.Percent = 20;
                        string userfiledir = this.SelectedNode.UserFileDir();
                        if (!Directory.Exists(userfiledir)) Directory.CreateDirectory(userfiledir); //创建附件文件夹
                        // A new GUID name, so each added node gets its own file in the selected
                        // node's user file folder; File and UserFile below both point to it.
                        string newname = Guid.NewGuid().ToString() + FileExt.PDF;
                        string target = Path.Combine(userfiledir, newname);

                        // Same validation and conversion as in ImportFileHandler. The node is
                        // built only after the file is in place, so a failed check adds no node.
                        if (DocumentHelper.IsType(source, FileExt.DOCX))//Word
                        {
                            if (!DocumentHelper.IsWord(source))
                                throw new Exception("文件被其他软件占用或者不是有效的docx格式！");
                            WordHelper.WordSaveToPDF(source, target, true);//生成PDF文件
                            DocumentHelper.FileCopy(source, target.TrimEnd(FileExt.PDF) + FileExt.DOCX);//复制docx文件到指定位置
                        }
                        else if (DocumentHelper.IsType(source, FileExt.PDF))//PDF
                        {
                            if (!PDFHelper.IsPDF(source))
                                throw new Exception("不是有效的PDF文件！");
                            if (DocumentHelper.isSignature(source))
                                throw new Exception("文件中检测到签章！");
                            DocumentHelper.FileCopy(source, target);//复制PDF文件到指定位置
                        }
                        else
                        {
                            throw new Exception($"不支持的文件类型[{Path.GetExtension(source)}]");
                        }

                        // NodeID comes from GetNewID, one above the largest numeric ID in DocTree.
                        // The new node can be moved, renamed, deleted and given siblings, but
                        // cannot take children, and it inherits the allowed extensions of the node
                        // it was added from.
                        TemplateNode tm = new TemplateNode
                        {
                            NodeID = GetNewID(),
                            NodePID = SelectedNode.NodeID,
                            MarkNode = false,
                            BookMark = Path.GetFileNameWithoutExtension(source),
                            File = Path.GetFileName(target),
                            UserFile = Path.GetFileName(target),
                            MustImportUserFile = true,
                            IsVisible = true,
                            UserFileExt="*.docx;*.pdf",
                            Move=true,
                            CanReName=true,
                            Delete=true,
                            InsertChdNode=false,
                            InsertNode=true,
                            IsSelected=true,
                            AddNodeFileExt= SelectedNode.AddNodeFileExt
                        };

                        

                        // ChildNodes is bound to the view, so the add goes through the UI
                        // dispatcher: a pool thread installs a DispatcherSynchronizationContext
                        // and posts the add. Post does not wait, so this callback continues
                        // straight on to RaiseFileChanged.
                        ThreadPool.QueueUserWorkItem(delegate (object o)//加入线程池，跨线程操作需要使用以下方式
                        {
                            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                            SynchronizationContext.Current.Post(pl =>
                            {
                                // SelectedNode is read when the posted action runs, and the new
                                // node is appended at the end of its children.
                                SelectedNode.ChildNodes.Add(tm);
                            }, null);
                        });
                        Model.Current.RaiseFileChanged();
                        pbar.Percent = 90;
                        // Opens the new node's document directly on the UI thread; SelectedNode is
                        // not changed here.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            OpenDocument(tm);
                        });
                        pbar.Percent = 100;
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        GMessageHelper.ShowWarningInfo("导入失败，原因：" + ex.Message);
                    }
                }, false);
                
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("新增失败，原因：" + ex.Message);
            }
        }
        //加同级节点
        private void InsertNodeHandler(object sender)
        {
            // Same flow as InsertChdNodeHandler, but the new node takes the selected node's
            // NodePID and goes into the same parent list. It is appended at the end of that list,
            // not placed next to the selected node.
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (this.SelectedNode.InsertNode == false) throw new Exception("此节点不可添加");
                OpenFileDialog dialog = new OpenFileDialog();
                string exts = this.SelectedNode.AddNodeFileExt;
                if (string.IsNullOrEmpty(exts))
                    exts = "*.docx;*.pdf";
                dialog.Filter = $"文件({exts})|{exts}";
                bool? dialogresult = dialog.ShowDialog();
                if (!dialogresult.HasValue || !dialogresult.Value)
                    return;

                var source = dialog.FileName;
                var ext = Path.GetExtension(source);
                if (!exts.ToLower().Contains(ext.ToLower()))
                    throw new Exception($"不支持的文件类型[{ext}]");

                //异步后台执行
                var pbar = new ProgressBarTasker("添加文件", 10) { ConsumingTime = Path.GetExtension(source) == FileExt.PDF ? 3 : 10 };
                pbar.StartAsync(() =>
                {
                    try
                    {
                        pbar.Percent = 20;
                        string userfiledir = this.SelectedNode.UserFileDir();
                        if (!Directory.Exists(userfiledir)) Directory.CreateDirectory(userfiledir); //创建附件文件夹
                        // The file still goes into the selected node's user file folder, not into
                        // a folder belonging to the parent.
                        string newname = Guid.NewGuid().ToString() + FileExt.PDF;
                        string target = Path.Combine(userfiledir, newname);

                        if (DocumentHelper.IsType(source, FileExt.DOCX))//Word
                        {
                            if (!DocumentHelper.IsWord(source))
                                throw new Exception("文件被其他软件占用或者不是有效的docx格式！");
                            WordHelper.WordSaveToPDF(source, target, true);//生成PDF文件
                            DocumentHelper.FileCopy(source, target.TrimEnd(FileExt.PDF) + FileExt.DOCX);//复制docx文件到指定位置
                        }
                        else if (DocumentHelper.IsType(source, FileExt.PDF))//PDF
                        {
                            if (!PDFHelper.IsPDF(source))
                                throw new Exception("不是有效的PDF文件！");
                            if (DocumentHelper.isSignature(source))
                                throw new Exception("文件中检测到签章！");
                            DocumentHelper.FileCopy(source, target);//复制PDF文件到指定位置
                        }
                        else
                        {
                            throw new Exception($"不支持的文件类型[{Path.GetExtension(source)}]");
                        }

                        // Differs from the child case only in NodePID, which is copied from the
                        // selected node so the new node becomes its sibling.
                        TemplateNode tm = new TemplateNode
                        {
                            NodeID = GetNewID(),
                            NodePID = SelectedNode.NodePID,
                            MarkNode = false,
                            BookMark = Path.GetFileNameWithoutExtension(source),
                            File = Path.GetFileName(target),
                            UserFile = Path.GetFileName(target),
                            MustImportUserFile = true,
                            IsVisible = true,
                            UserFileExt = "*.docx;*.pdf",
                            Move = true,
                            CanReName = true,
                            Delete = true,
                            InsertChdNode = false,
                            InsertNode = true,
                            IsSelected = true,
                            AddNodeFileExt= SelectedNode.AddNodeFileExt
                        };

                        ThreadPool.QueueUserWorkItem(delegate (object o)//加入线程池，跨线程操作需要使用以下方式
                        {
                            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                            SynchronizationContext.Current.Post(pl =>
                            {
                                // The parent is resolved when the posted action runs, from the
                                // SelectedNode at that time: root nodes ("-1") go to
                                // Model.Current.响应文件, others to the parent found by ID; if no
                                // parent is found, the new node is added to no list.
                                if (this.SelectedNode.NodePID == "-1")
                                {
                                    Model.Current.响应文件.Add(tm);

                                }
                                else
                                {
                                    TemplateNode FNode = GetNodeByID(this.SelectedNode.NodePID);
                                    if (FNode != null)
                                    {
                                        FNode.ChildNodes.Add(tm);
                                    }
                                }
                            }, null);
                        });
                        Model.Current.RaiseFileChanged();
                        pbar.Percent = 90;
                        Application.Current.Dispatcher.Invoke(() => { this.OpenDocument(tm); });
                        pbar.Percent = 100;
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                        GMessageHelper.ShowWarningInfo("导入失败，原因：" + ex.Message);
                    }
                }, false);

            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("新增失败，原因：" + ex.Message);
            }
        }
        #endregion
        #region 移动节点
        //上移节点
        private void MoveUpHandler(object sender)
        {
            // Swaps the selected node with its previous sibling, in Model.Current.响应文件 for roots
            // or in the parent's ChildNodes otherwise. Example: [A, B, C] with C selected at index
            // 2 becomes [A, C, B]; a node at index 0 is refused.
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (this.SelectedNode.NodePID == "-1")
                {
                    int indexL0 = Model.Current.响应文件.IndexOf(this.SelectedNode);
                    if (indexL0 == 0) throw new Exception("已经是本级第一个节点，不能移动！");

                    // Only the selected node's Move flag is checked; the neighbour it swaps with
                    // is not.
                    if (Model.Current.响应文件[indexL0].Move == false) throw new Exception("当前节点不允许移动！");

                    // Two indexer writes swap the entries in place; the second write uses
                    // SelectedNode because the first has already overwritten its slot.
                    Model.Current.响应文件[indexL0] = Model.Current.响应文件[indexL0 - 1];
                    Model.Current.响应文件[indexL0 - 1] = this.SelectedNode;

                }
                else
                {
                    TemplateNode FNode = null;
                      // If the parent ID matches no node in DocTree, nothing moves and no message
                      // is shown.
                      FNode = GetNodeByID(this.SelectedNode.NodePID);
                    if (FNode != null)
                    {
                        Int32 indexL0 = FNode.ChildNodes.IndexOf(this.SelectedNode);
                        if (indexL0 == 0) throw new Exception("已经是本级第一个节点，不能移动！");

                        if (FNode.ChildNodes[indexL0].Move == false) throw new Exception("当前节点不允许移动！");

                        FNode.ChildNodes[indexL0] = FNode.ChildNodes[indexL0 - 1];
                        FNode.ChildNodes[indexL0 - 1] = this.SelectedNode;
                    }
                }
                
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("移动失败，原因：" + ex.Message);
            }
        }
        //下移节点
        private void MoveDownHandler(object sender)
        {
            // Mirror of MoveUpHandler that swaps with the next sibling. Example: [A, B, C] with B
            // selected at index 1 becomes [A, C, B]; a node at the last index is refused.
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");

                if (this.SelectedNode.NodePID == "-1")
                {
                    int indexL0 = Model.Current.响应文件.IndexOf(this.SelectedNode);
                    if (indexL0 == (Model.Current.响应文件.Count - 1)) throw new Exception("已经是本级最后一个节点，不能移动！");

                    if (Model.Current.响应文件[indexL0].Move == false) throw new Exception("当前节点不允许移动！");

                    // The next sibling moves up into the selected slot, then SelectedNode is
                    // written one place lower.
                    Model.Current.响应文件[indexL0] = Model.Current.响应文件[indexL0 + 1];
                    Model.Current.响应文件[indexL0 + 1] = this.SelectedNode;

                }
                else
                {
                    TemplateNode FNode = null;
                    FNode = GetNodeByID(this.SelectedNode.NodePID);
                    if (FNode != null)
                    {
                        Int32 indexL0 = FNode.ChildNodes.IndexOf(this.SelectedNode);
                        if (indexL0 == FNode.ChildNodes.Count - 1) throw new Exception("已经是本级最后一个节点，不能移动！");

                        if (FNode.ChildNodes[indexL0].Move == false) throw new Exception("当前节点不允许移动！");

                        FNode.ChildNodes[indexL0] = FNode.ChildNodes[indexL0 + 1];
                        FNode.ChildNodes[indexL0 + 1] = this.SelectedNode;

                    }
                   
                }

            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("移动失败，原因：" + ex.Message);
            }
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// Builds the viewer control for a node and stores it in Document. HTML nodes need a
        /// PageModel and are rendered from FilePath. Word nodes are shown as PDF, preferring the
        /// imported user file and otherwise the template at FilePath. Any other node type, or any
        /// failure, is logged and shown with the 打开失败 prefix.
        /// </summary>
        private void OpenDocument(TemplateNode node)
        {
            try
            {
                if (node.IsHtml())//Html
                {
                    if (node.PageModel == null)
                        throw new Exception($"不支持的文件类型[{node.GetType().Name}]");
                    this.Document = DocumentHelper.OpenHtml(node.FilePath(), node.PageModel, node.BookMark);
                }
                else if (node.IsWord())//Word
                {
                    // Clearing UserFile when its file is gone makes the next line fall back to the
                    // template, and the cleared value stays on the node afterwards.
                    if (node.HasUserFile() && !File.Exists(node.UserFilePath())) node.UserFile = ""; //自定义文件可能被删除
                    if (node.HasUserFile()) this.Document = DocumentHelper.OpenPDF(node.UserFilePath(), false, true, node.BookMark);
                    else this.Document = DocumentHelper.OpenPDF(node.FilePath(), false, true, node.BookMark);
                }
                else
                {
                    throw new Exception($"不支持的文件类型[{node.GetType().Name}]");
                }

            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("打开失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 扩展
        /// <summary>
        /// Totals the errors reported by visible root nodes. A hidden root's SumErrorCount is never
        /// called, so it adds nothing, whatever its children would report.
        /// </summary>
        public override int SumErrorCount()
        {
            int errorcount = 0;
            foreach (TemplateNode node in this.DocTree)
            {
                if (node.IsVisible)
                {
                    errorcount += node.SumErrorCount();
                }
            }
            return errorcount;
        }
        #endregion
    }
}
