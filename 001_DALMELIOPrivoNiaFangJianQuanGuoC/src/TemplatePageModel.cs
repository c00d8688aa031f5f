using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Framework;
using Microsoft.Win32;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 商务文件（1）/技术文件（2）编制页：章节树、预览、导入、导出范本、删除、上下移动。
    /// 行为取自006的TemplatePageModel；根级节点的增删移动作用于传入的章节集合。
    /// </summary>
    public class TemplatePageModel : WpfPageModel
    {
        #region 属性
        private ObservableCollection<TemplateNode> _DocTree;
        public ObservableCollection<TemplateNode> DocTree
        {
            get { return _DocTree; }
            set { if (Equals(_DocTree, value)) return; _DocTree = value; RaisePropertyChanged("DocTree"); }
        }

        /// <summary>
        /// 1 商务文件，2 技术文件
        /// </summary>
        public int FileType { get; private set; }

        private UserControl _Document;
        public UserControl Document
        {
            get { return _Document; }
            set { if (Equals(_Document, value)) return; _Document = value; RaisePropertyChanged("Document"); }
        }

        private TemplateNode _SelectedNode;
        public TemplateNode SelectedNode
        {
            get { return _SelectedNode; }
            set { if (Equals(_SelectedNode, value)) return; _SelectedNode = value; RaisePropertyChanged("SelectedNode"); }
        }

        public RelayCommand PreviewCommand { get; private set; }
        public RelayCommand ImportFileCommand { get; private set; }
        public RelayCommand ExportTemplateCommand { get; private set; }
        public RelayCommand DeleteNodeCommand { get; private set; }
        public RelayCommand InsertNodeCommand { get; private set; }
        public RelayCommand InsertChdNodeCommand { get; private set; }
        public RelayCommand MoveUpCommand { get; private set; }
        public RelayCommand MoveDownCommand { get; private set; }
        #endregion

        #region 构造
        /// <summary>
        /// A null tree becomes an empty collection. Every node gets new IDs here, replacing any
        /// NodeID or NodePID it carried, and GetSiblings and GetNodeByID rely on these IDs.
        /// </summary>
        public TemplatePageModel(ObservableCollection<TemplateNode> tree, int fileType)
            : base()
        {
            this.DocTree = tree ?? new ObservableCollection<TemplateNode>();
            this.FileType = fileType;
            // 为每个节点编号：根级NodePID为-1，子节点按先序编号
            int id = 0;
            // Numbering is pre-order with one shared counter. For roots A (children A1, A2) and B:
            // A=1 and B=4 with parent -1, A1=2 and A2=3 with parent 1.
            foreach (var node in this.DocTree)
            {
                node.NodePID = "-1";
                node.NodeID = (++id).ToString();
                // The returned value is the last ID used in the subtree, so the next root
                // continues after it.
                id = BindingNodeIDAndPID(node, id);
            }
            // This sets only the node's own flag; SelectedNode is not assigned here.
            if (this.DocTree.Count > 0)
                this.DocTree[0].IsSelected = true;
            // From now on, every change of SelectedNode opens that node's document. This includes
            // the node that InsertNode creates.
            this.PropertyChanged += TemplatePageModel_PropertyChanged;
            this.PreviewCommand = new RelayCommand(this.PreviewHandler);
            this.ImportFileCommand = new RelayCommand(this.ImportFileHandler);
            this.ExportTemplateCommand = new RelayCommand(this.ExportTemplateHandler);
            this.DeleteNodeCommand = new RelayCommand(this.DeleteNodeHandler);
            this.InsertNodeCommand = new RelayCommand(o => this.InsertNode(false));
            this.InsertChdNodeCommand = new RelayCommand(o => this.InsertNode(true));
            this.MoveUpCommand = new RelayCommand(o => this.MoveNode(-1));
            this.MoveDownCommand = new RelayCommand(o => this.MoveNode(1));
        }
        #endregion

        /// <summary>
        /// Setting SelectedNode to null leaves the current Document as it is.
        /// </summary>
        private void TemplatePageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedNode" && this.SelectedNode != null)
                this.OpenDocument(this.SelectedNode);
        }

        #region 预览
        /// <summary>
        /// Only HTML nodes can be previewed. They are rendered to a temp PDF, which is opened with
        /// the shell's default handler. Other node types do nothing.
        /// </summary>
        private void PreviewHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (this.SelectedNode.IsHtml())
                {
                    // A new GUID name per preview keeps earlier preview files from being
                    // overwritten.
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
        /// Replaces the node's user file with the picked file. The copy is stored in the user file
        /// directory as a PDF named after node.File.
        /// </summary>
        private void ImportFileHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (!this.SelectedNode.CanUpdate()) throw new Exception("此节点不可导入");
                var node = this.SelectedNode;
                // For example, File "a.docx" gives "<UserFileDir>\a.pdf".
                string target = Path.Combine(node.UserFileDir(), Path.ChangeExtension(node.File, ".pdf"));
                // Node and view changes inside the completion callback run through the application
                // dispatcher.
                GFileHelper.SelectAndImportFile(target, node.UserFileExt, true, succeed =>
                {
                    if (!succeed) return;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 清空再赋值，刷新页面显示
                        node.UserFile = "";
                        node.UserFile = Path.GetFileName(target);
                        DataModel<Model>.Current.RaiseFileChanged();
                        this.OpenDocument(node);
                    });
                });
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("导入失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 导出范本
        /// <summary>
        /// Looks first for a .docx beside the node's template file, then for one beside its user
        /// file. If neither exists, the export fails.
        /// </summary>
        private void ExportTemplateHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                // For example, "x.html" gives "x.docx".
                string source = Path.ChangeExtension(this.SelectedNode.FilePath(), ".docx");
                if (!File.Exists(source) && this.SelectedNode.HasUserFile())
                    source = Path.ChangeExtension(this.SelectedNode.UserFilePath(), ".docx");
                if (!File.Exists(source))
                    throw new Exception("当前文件不存在Word类型的模板文件！");

                var dialog = new SaveFileDialog
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    Filter = "范本文件(*.docx)|*.docx",
                    FileName = this.SelectedNode.BookMark + ".docx"
                };
                // A cancelled dialog returns without any message.
                if (dialog.ShowDialog() != true) return;
                GFileHelper.FileCopy(source, dialog.FileName);
                GMessageHelper.Success("文件导出成功");
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("导出失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 添加节点
        /// <summary>
        /// 导入一个文件（docx转为PDF）作为新章节：child 为真时加为选中节点的下级，否则加在其后。
        /// </summary>
        private void InsertNode(bool child)
        {
            try
            {
                var node = this.SelectedNode;
                if (node == null) throw new Exception("未选中任何节点！");
                // Adding a child checks InsertChdNode; adding a sibling checks InsertNode.
                if (child ? !node.InsertChdNode : !node.InsertNode) throw new Exception("此节点不可添加");
                // The collection is taken before the file dialog opens. If the parent cannot be
                // found, the method returns without a message.
                var siblings = child ? node.ChildNodes : GetSiblings(node);
                if (siblings == null) return;
                // This default filter applies when the node defines none.
                string exts = string.IsNullOrEmpty(node.AddNodeFileExt) ? "*.docx;*.pdf" : node.AddNodeFileExt;
                // The stored name always ends in .pdf, whatever file was picked. The same name is
                // used as both File and UserFile.
                string name = Guid.NewGuid().ToString() + ".pdf";
                string target = Path.Combine(node.UserFileDir(), name);
                GFileHelper.SelectAndImportFile(target, exts, true, succeed =>
                {
                    if (!succeed) return;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The NodeID is a GUID, not the constructor's counter. The NodePID is
                        // copied from the selected node, so GetSiblings can find the new node.
                        // InsertChdNode stays at its default.
                        var tm = new TemplateNode
                        {
                            NodeID = Guid.NewGuid().ToString(),
                            NodePID = child ? node.NodeID : node.NodePID,
                            BookMark = "新增章节",
                            File = name,
                            UserFile = name,
                            MustImportUserFile = true,
                            IsVisible = true,
                            UserFileExt = exts,
                            AddNodeFileExt = node.AddNodeFileExt,
                            Move = true,
                            Delete = true,
                            InsertNode = true
                        };
                        if (child) siblings.Add(tm);
                        else siblings.Insert(siblings.IndexOf(node) + 1, tm);
                        DataModel<Model>.Current.RaiseFileChanged();
                        // Opens the new file through the PropertyChanged handler.
                        this.SelectedNode = tm;
                    });
                });
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("新增失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 删除、移动
        /// <summary>
        /// 节点所在的集合（根级为DocTree）
        /// </summary>
        public ObservableCollection<TemplateNode> GetSiblings(TemplateNode node)
        {
            // A NodePID of "-1" or an empty one means the node is a root.
            if (node.NodePID == "-1" || string.IsNullOrEmpty(node.NodePID)) return this.DocTree;
            // Returns null when no node carries the parent ID.
            return GetNodeByID(this.DocTree, node.NodePID)?.ChildNodes;
        }

        /// <summary>
        /// pid is the counter value on entry, which is the parent's own ID. Returns the highest ID
        /// used in this subtree.
        /// </summary>
        private static int BindingNodeIDAndPID(TemplateNode node, int id)
        {
            int pid = id;
            foreach (var child in node.ChildNodes)
            {
                child.NodePID = pid.ToString();
                child.NodeID = (++id).ToString();
                id = BindingNodeIDAndPID(child, id);
            }
            return id;
        }

        /// <summary>
        /// Depth-first search; the first match wins, and null means the ID is absent.
        /// </summary>
        private static TemplateNode GetNodeByID(ObservableCollection<TemplateNode> nodes, string id)
        {
            foreach (var n in nodes)
            {
                if (n.NodeID == id) return n;
                var found = GetNodeByID(n.ChildNodes, id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Children are handled before the node itself. For each node, the user file and the .docx
        /// with the same name are deleted. The template file (File) is left in place.
        /// </summary>
        private void DelFile(TemplateNode node)
        {
            foreach (var n in node.ChildNodes) DelFile(n);
            if (node.HasUserFile())
            {
                var file = node.UserFilePath();
                GFileHelper.FileDelete(file);
                GFileHelper.FileDelete(Path.ChangeExtension(file, ".docx"));
            }
        }

        private void DeleteNodeHandler(object sender)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (!this.SelectedNode.Delete) throw new Exception("此节点不可删除");
                if (!GMessageHelper.Question("您确定要删除选中节点吗？")) return;
                // The Document is cleared as soon as the deletion is confirmed, even if the parent
                // lookup then fails.
                this.Document = null;
                var siblings = GetSiblings(this.SelectedNode);
                if (siblings == null) return;
                DelFile(this.SelectedNode);
                // SelectedNode still refers to the removed node afterwards.
                siblings.Remove(this.SelectedNode);
                DataModel<Model>.Current.RaiseFileChanged();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("删除失败，原因：" + ex.Message);
            }
        }

        /// <summary>
        /// -1 上移，1 下移
        /// </summary>
        private void MoveNode(int step)
        {
            try
            {
                if (this.SelectedNode == null) throw new Exception("未选中任何节点！");
                if (!this.SelectedNode.Move) throw new Exception("当前节点不允许移动！");
                var siblings = GetSiblings(this.SelectedNode);
                if (siblings == null) return;
                // Moving stays inside the sibling collection, so a node never changes level.
                int index = siblings.IndexOf(this.SelectedNode);
                if (step < 0 && index == 0) throw new Exception("已经是本级第一个节点，不能移动！");
                if (step > 0 && index == siblings.Count - 1) throw new Exception("已经是本级最后一个节点，不能移动！");
                // For example, index 2 with step -1 calls Move(2, 1).
                siblings.Move(index, index + step);
                DataModel<Model>.Current.RaiseFileChanged();
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("移动失败，原因：" + ex.Message);
            }
        }
        #endregion

        #region 打开文档
        /// <summary>
        /// An HTML node needs a PageModel. For other nodes the user file is preferred over the
        /// template file, and having neither clears Document.
        /// </summary>
        private void OpenDocument(TemplateNode node)
        {
            try
            {
                if (node.IsHtml())
                {
                    if (node.PageModel == null)
                        throw new Exception($"不支持的文件类型[{node.File}]");
                    var browser = new HtmlBrowser();
                    browser.LoadFile(node.FilePath(), node.PageModel, node.BookMark);
                    this.Document = browser;
                }
                else
                {
                    // If the user file is gone from disk, UserFile is cleared, so HasUserFile is
                    // false from then on.
                    if (node.HasUserFile() && !File.Exists(node.UserFilePath())) node.UserFile = "";
                    var file = node.HasUserFile() ? node.UserFilePath() : (node.HasFile() ? node.FilePath() : null);
                    if (file == null || !File.Exists(file)) { this.Document = null; return; }
                    var pdf = new PdfBrowser();
                    pdf.LoadFile(file, true);
                    this.Document = pdf;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                GMessageHelper.ShowWarningInfo("打开失败，原因：" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Only visible root nodes are counted. Whether children count depends on each node's
        /// SumErrorCount.
        /// </summary>
        public override int SumErrorCount()
        {
            return this.DocTree.Where(n => n.IsVisible).Sum(n => n.SumErrorCount());
        }
    }
}
