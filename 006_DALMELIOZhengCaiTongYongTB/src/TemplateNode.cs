/*
 * Defines the template tree node for the response document and the helpers that locate its files.
 * TemplateNode holds its settings as change-notifying properties; each setter skips the
 * notification when the value is unchanged. A child collection on each node forms the tree.
 * TemplateNodeExtension classifies a node by its file extension and MarkNode flag, maps its
 * template and user files to fixed folders under the solution work directory, and, for HTML nodes,
 * finds and creates a matching page model class by reflection. Validation and error counting use
 * these helpers: Word nodes are checked for file existence, HTML nodes take their page model's
 * counts, and the totals are summed up the tree.
 */
using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    #region TemplateNode
    /// <summary>
    /// A node in the template tree. PageModel is marked XmlIgnore, so it stays out of XML
    /// serialization; the other public properties describe the node's file, permissions and
    /// children.
    /// </summary>
    public class TemplateNode : WpfPageModel
    {
        #region CURD


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string u;
        /// <summary>
        /// NodeID
        /// </summary>
        public string NodeID
        {
            get { return u; }
            set
            {
                // The comparison is ordinal, here and in the other string setters, so a change in
                // letter case alone counts as a change and raises a notification.
                if (string.Equals(u, value, StringComparison.Ordinal))
                {
                    return;
                }
                u = value;
                RaisePropertyChanged("NodeID");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string v;
        /// <summary>
        /// NodePID
        /// </summary>
        public string NodePID
        {
            get { return v; }
            set
            {
                if (string.Equals(v, value, StringComparison.Ordinal))
                {
                    return;
                }
                v = value;
                RaisePropertyChanged("NodePID");
            }
        }

        /// <summary>
        /// Backing field for MarkNode. Together with the file extension, this flag selects the
        /// node's ENodeEnum kind. Mark nodes get no outline entry of their own, and an HtmlMark
        /// node counts page errors for its BookMark only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool w;
        /// <summary>
        /// 标记节点
        /// </summary>
        public bool MarkNode
        {
            get { return w; }
            set
            {
                if (w == value)
                {
                    return;
                }
                w = value;
                RaisePropertyChanged("MarkNode");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string z;
        /// <summary>
        /// 书签
        /// </summary>
        public string BookMark
        {
            get { return z; }
            set
            {
                if (string.Equals(z, value, StringComparison.Ordinal))
                {
                    return;
                }
                z = value;
                RaisePropertyChanged("BookMark");
            }
        }

        /// <summary>
        /// Backing field for File. FilePath combines this name with the folder that FileDir picks.
        /// An .html extension, in any case, makes the node an HTML node; any other value makes it a
        /// Word node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string aa;
        /// <summary>
        /// 模板文件
        /// </summary>
        public string File
        {
            get { return aa; }
            set
            {
                if (string.Equals(aa, value, StringComparison.Ordinal))
                {
                    return;
                }
                aa = value;
                RaisePropertyChanged("File");
            }
        }


        /// <summary>
        /// Backing field for UserFile. Any non-empty value counts as an imported file; UserFilePath
        /// combines it with UserFileDir.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ab;
        /// <summary>
        /// 用户导入的文件
        /// </summary>
        public string UserFile
        {
            get { return ab; }
            set
            {
                if (string.Equals(ab, value, StringComparison.Ordinal))
                {
                    return;
                }
                ab = value;
                RaisePropertyChanged("UserFile");
            }
        }

        /// <summary>
        /// Backing field for MustImportUserFile, which decides how strictly ValidateExpr checks
        /// UserFile.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ac;
        /// <summary>
        /// 必须导入用户文件
        /// </summary>
        public bool MustImportUserFile
        {
            get { return ac; }
            set
            {
                if (ac == value)
                {
                    return;
                }
                ac = value;
                RaisePropertyChanged("MustImportUserFile");
            }
        }

        /// <summary>
        /// Backing field for UserFileExt. CanUpdate returns true whenever this value is non-empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ad;
        /// <summary>
        /// 用户文件扩展名
        /// </summary>
        public string UserFileExt
        {
            get { return ad; }
            set
            {
                if (string.Equals(ad, value, StringComparison.Ordinal))
                {
                    return;
                }
                ad = value;
                RaisePropertyChanged("UserFileExt");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ae;
        /// <summary>
        /// 节点文件扩展名
        /// </summary>
        public string AddNodeFileExt
        {
            get { return ae; }
            set
            {
                if (string.Equals(ae, value, StringComparison.Ordinal))
                {
                    return;
                }
                ae = value;
                RaisePropertyChanged("AddNodeFileExt");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool af;
        /// <summary>
        /// 可移动
        /// </summary>
        public bool Move
        {
            get { return af; }
            set
            {
                if (af == value)
                {
                    return;
                }
                af = value;
                RaisePropertyChanged("Move");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ag;
        /// <summary>
        /// 可删除
        /// </summary>
        public bool Delete
        {
            get { return ag; }
            set
            {
                if (ag == value)
                {
                    return;
                }
                ag = value;
                RaisePropertyChanged("Delete");
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ah = false;
        /// <summary>
        /// 可导入
        /// </summary>
        public bool Import
        {
            get { return ah; }
            set
            {
                if (ah == value)
                {
                    return;
                }
                ah = value;
                RaisePropertyChanged("Import");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ai = false;
        /// <summary>
        /// 可导出
        /// </summary>
        public bool Export
        {
            get { return ai; }
            set
            {
                if (ai == value)
                {
                    return;
                }
                ai = value;
                RaisePropertyChanged("Export");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool aj;
        /// <summary>
        /// 可重命名
        /// </summary>
        public bool CanReName
        {
            get { return aj; }
            set
            {
                if (aj == value)
                {
                    return;
                }
                aj = value;
                RaisePropertyChanged("CanReName");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ak;
        /// <summary>
        /// 可添加下级节点
        /// </summary>
        public bool InsertChdNode
        {
            get { return ak; }
            set
            {
                if (ak == value)
                {
                    return;
                }
                ak = value;
                RaisePropertyChanged("InsertChdNode");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool al;
        /// <summary>
        /// 可添加相邻节点
        /// </summary>
        public bool InsertNode
        {
            get { return al; }
            set
            {
                if (al == value)
                {
                    return;
                }
                al = value;
                RaisePropertyChanged("InsertNode");
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string am;
        /// <summary>
        /// 节点类型
        /// </summary>
        public string Type
        {
            get { return am; }
            set
            {
                if (string.Equals(am, value, StringComparison.Ordinal))
                {
                    return;
                }
                am = value;
                RaisePropertyChanged("Type");
            }
        }


        /// <summary>
        /// ChildNodes starts as an empty collection, so children can be added to a new node without
        /// a null check. The setter compares references, so assigning a different collection with
        /// the same items still raises a notification.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<TemplateNode> an = new ObservableCollection<TemplateNode>();
        /// <summary>
        /// 下级节点
        /// </summary>
        public ObservableCollection<TemplateNode> ChildNodes
        {
            get { return an; }
            set
            {
                if (object.Equals(an, value))
                {
                    return;
                }
                an = value;
                RaisePropertyChanged("ChildNodes");
            }
        }


        /// <summary>
        /// Nodes are visible by default. A hidden node and its whole subtree count no errors and
        /// produce no outline entries.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool ao = true;
        public bool IsVisible
        {
            get { return ao; }
            set
            {
                if (ao == value)
                {
                    return;
                }
                ao = value;
                RaisePropertyChanged("IsVisible");
            }
        }




        #endregion

        /// <summary>
        /// Cache for the lazily resolved page model.
        /// </summary>
        private HtmlPageModel _PageModel;

        /// <summary>
        /// Because the page model is not serialized, a tree loaded from XML rebuilds each page
        /// model on first read.
        /// </summary>
        [XmlIgnore]
        public HtmlPageModel PageModel
        {
            get
            {
                // A null lookup result is not cached, so a node with no matching class repeats the
                // lookup on every read. The type table behind the lookup is built only once.
                if (_PageModel == null)
                {
                    _PageModel = this.TryGetPageModel();
                }
                return _PageModel;
            }
            set
            {
                // Setting null clears the cache, so the next read resolves a new instance.
                if (object.Equals(_PageModel, value))
                {
                    return;
                }
                _PageModel = value;
                RaisePropertyChanged("PageModel");
            }
        }

        #region 重载

        /// <summary>
        /// 属性验证。在属性发生变化的时候，被调用
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected override string ValidateExpr(string columnName)
        {
            // Only File and UserFile are checked. Every other column, and every check that passes,
            // returns an empty string.
            switch (columnName)
            {
                case "File":
                    // A node with no template file configured is not an error here; only a
                    // configured file that is missing on disk is.
                    if (this.HasFile() && !System.IO.File.Exists(this.FilePath()))
                    {
                        return "模板文件不存在";
                    }
                    break;
                case "UserFile":
                    // If a user file is mandatory, it is an error when none is set or when the set
                    // file is missing. If it is optional, it is an error only when a set file is
                    // missing.
                    if (MustImportUserFile)
                    {
                        if (!this.HasUserFile() || !System.IO.File.Exists(this.UserFilePath()))
                        {
                            return "尚未导入用户文件";
                        }
                    }
                    else
                    {
                        if (this.HasUserFile() && !System.IO.File.Exists(this.UserFilePath()))
                        {
                            return "导入的用户文件丢失";
                        }
                    }
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the error total for this subtree and, depending on the node kind, also stores a
        /// count in ErrorCount.
        /// </summary>
        public override int SumErrorCount()
        {
            // A hidden node returns 0 and leaves ErrorCount at whatever value it already had.
            if (!IsVisible)
            {
                return 0;
            }
            int err = 0;
            // Children are counted first, recursively, so the totals build up from the leaves.
            if (ChildNodes != null && ChildNodes.Count > 0)
            {
                foreach (var node in ChildNodes)
                {
                    err += node.SumErrorCount();
                }
            }
            var nodeEnum = this.NodeEnum();
            switch (nodeEnum)
            {
                // For example, two children with one error each, plus a mandatory user file that
                // is missing, give 3. That value is stored in ErrorCount and also returned.
                case ENodeEnum.WordNode:
                    err += base.SumValidateErrors(new List<string> { "UserFile" });
                    this.ErrorCount = err;
                    break;
                case ENodeEnum.HtmlNode:
                    // If no page model class matches, the node adds nothing beyond its children's
                    // total.
                    if (this.PageModel != null)
                    {
                        err += this.PageModel.SumErrorCount();
                    }
                    this.ErrorCount = err;
                    break;
                // ErrorCount becomes the page model's count for this BookMark alone, while the
                // returned value stays the children's total. With no page model, ErrorCount is
                // left unchanged.
                case ENodeEnum.HtmlMark:
                    if (this.PageModel != null)
                    {
                        this.ErrorCount = this.PageModel.SumErrorCount(this.BookMark);
                    }
                    break;
                // A WordMark node does not update ErrorCount; it returns only its children's
                // total.
                case ENodeEnum.WordMark:
                    break;
                default:
                    break;
            }
            return err;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Helpers that classify a node and resolve its file paths and page model.
    /// </summary>
    public static class TemplateNodeExtension
    {
        /// <summary>
        /// Only the extension .html, compared case-insensitively, gives an HTML kind; .htm, .docx
        /// or no extension all give a Word kind. For example, "a.HTML" with MarkNode false is
        /// HtmlNode, and with MarkNode true it is HtmlMark.
        /// </summary>
        public static ENodeEnum NodeEnum(this TemplateNode node)
        {
            if (string.Equals(System.IO.Path.GetExtension(node.File), ".html", StringComparison.OrdinalIgnoreCase))
            {
                return node.MarkNode ? ENodeEnum.HtmlMark : ENodeEnum.HtmlNode;
            }
            return node.MarkNode ? ENodeEnum.WordMark : ENodeEnum.WordNode;
        }

        /// <summary>
        /// 节点是html节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsHtml(this TemplateNode node)
        {
            // IsHtml and IsWord split every node into exactly one of the two groups.
            return node.NodeEnum() == ENodeEnum.HtmlMark || node.NodeEnum() == ENodeEnum.HtmlNode;
        }

        /// <summary>
        /// 节点是word节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsWord(this TemplateNode node)
        {
            return node.NodeEnum() == ENodeEnum.WordMark || node.NodeEnum() == ENodeEnum.WordNode;
        }

        /// <summary>
        /// 节点是否有模板文件
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool HasFile(this TemplateNode node)
        {
            return !string.IsNullOrEmpty(node.File);
        }

        /// <summary>
        /// 节点的模板文件的目录
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string FileDir(this TemplateNode node)
        {
            // File must not be null here: Path.GetExtension(null) returns null, and calling
            // ToLower on that throws. FilePath checks HasFile before calling this. HTML templates
            // and all other templates sit in two sibling folders under the work directory's 示范文本
            // folder.
            if (System.IO.Path.GetExtension(node.File).ToLower() == ".html")
            {
                return Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "示范文本", "范本");
            }
            return Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "示范文本", "模板");
        }

        /// <summary>
        /// 节点的模板文件的路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string FilePath(this TemplateNode node)
        {
            // Callers such as ValidateExpr check HasFile first to avoid this exception.
            if (!node.HasFile())
            {
                throw new Exception("节点未配置文件");
            }
            return System.IO.Path.Combine(node.FileDir(), node.File);
        }

        /// <summary>
        /// 节点是否有用户文件
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool HasUserFile(this TemplateNode node)
        {
            return !string.IsNullOrEmpty(node.UserFile);
        }

        /// <summary>
        /// 节点的用户文件的目录
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string UserFileDir(this TemplateNode node)
        {
            // Every node uses the same folder; the node argument is not used.
            return System.IO.Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "示范文本", "附件");
        }

        /// <summary>
        /// 节点的用户文件的路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string UserFilePath(this TemplateNode node)
        {
            // Callers check HasUserFile first; a node without a user file throws here.
            if (!node.HasUserFile())
            {
                throw new Exception("节点尚未导入用户文件");
            }
            return System.IO.Path.Combine(node.UserFileDir(), node.UserFile);
        }

        public static bool CanUpdate(this TemplateNode node)
        {
            return !string.IsNullOrEmpty(node.UserFileExt);
        }



        /// <summary>
        /// "Foo.html" maps to "FooPageModel", and "FooPage.html" to "FooPageModel" as well, so the
        /// word Page is never doubled.
        /// </summary>
        public static string PageModelClassName(this TemplateNode node)
        {
            var fileName = Path.GetFileNameWithoutExtension(node.File);
            return fileName.EndsWith("Page") ? string.Format("{0}Model", fileName) : string.Format("{0}PageModel", fileName);
        }

        /// <summary>
        /// Maps simple class names to page model types. It is shared by all nodes and built on the
        /// first lookup that reaches it.
        /// </summary>
        static Dictionary<string, Type> _pagemodels;

        /// <summary>
        /// 尝试获取绑定的Model
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static HtmlPageModel TryGetPageModel(this TemplateNode node)
        {
            // A node with no template file returns null without building the cache.
            if (node.HasFile())
            {
                if (_pagemodels == null)
                {
                    var baseType = typeof(HtmlPageModel);
                    _pagemodels = new Dictionary<string, Type>();
                    // Only the assembly that contains this code is scanned.
                    foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
                    {
                        if (!type.Name.EndsWith("PageModel"))
                            continue;

                        var hasBase = false;
                        // Walks the whole base-type chain, so indirect subclasses qualify.
                        // HtmlPageModel itself never matches, because its own chain does not
                        // contain it.
                        for (var t = type.BaseType; t != null; t = t.BaseType)
                            if (t == baseType)
                            {
                                hasBase = true;
                                break;
                            }
                        if (!hasBase)
                            continue;

                        // Types are keyed by simple name, so two qualifying classes with the same
                        // name in different namespaces make Add throw.
                        _pagemodels.Add(type.Name, type);
                    }
                }
                var pageModelClassName = node.PageModelClassName();
                if (!string.IsNullOrEmpty(pageModelClassName) && _pagemodels.ContainsKey(pageModelClassName))
                {
                    // Each call creates a new instance through the public parameterless
                    // constructor; the PageModel getter keeps that instance.
                    return Activator.CreateInstance(_pagemodels[pageModelClassName]) as HtmlPageModel;
                }
            }
            return null;
        }
    }
}
