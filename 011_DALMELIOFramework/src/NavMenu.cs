/*
 * A node of a WPF navigation menu tree with a header, a path whose levels are split by '/', an
 * optional page model, and delegates that decide visibility and enablement. Parent and Items link
 * nodes into the tree and can be set only inside the assembly. Views do not bind the delegates
 * directly. UpdateExpr turns them into BindVisible and BindEnabled, and it must run on a parent
 * before its children because a child copies the parent's computed visibility. Error counts add up
 * recursively over visible children and the page model, and appear only on collapsed nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 该类表示一个导航菜单项
    /// </summary>
    public class NavMenu : PageModelBase
    {
        private PageModelBase page;
        /// <summary>
        /// 当前菜单项对应的页面，一般是UserControl
        /// </summary>
        public PageModelBase PageModel
        {
            get { return page; }
            set
            {
                if (object.Equals(page, value))
                    return;
                page = value;
                RaisePropertyChanged("PageModel");
            }
        }

        private string _header;
        /// <summary>
        /// 菜单项显示的标题名称
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                if (string.Equals(_header, value, StringComparison.Ordinal))
                    return;
                _header = value;
                RaisePropertyChanged("Header");
            }
        }
        private string _path;
        /// <summary>
        /// 菜单项的路径，使用/划分层级，用于Parent关系的确立
        /// </summary>
        public string Path
        {
            get { return _path; }
            private set
            {
                if (string.Equals(_path, value, StringComparison.Ordinal))
                    return;
                _path = value;
                RaisePropertyChanged("Path");
            }
        }

        private string _tag;
        /// <summary>
        /// 预留的属性，用于附加特殊的标识
        /// </summary>
        public string Tag
        {
            get { return _tag; }
            set
            {
                if (string.Equals(_tag, value, StringComparison.Ordinal))
                    return;
                _tag = value;
                RaisePropertyChanged("Tag");
            }
        }

        /// <summary>
        /// Defaults to always visible; replacing the delegate alone leaves BindVisible unchanged
        /// until UpdateExpr runs.
        /// </summary>
        private Func<bool> visible = () => true;
        /// <summary>
        /// 设置当前菜单项是否可见，当Visible==false时，该菜单项及所有子菜单项不可见
        /// </summary>
        public Func<bool>
 Visible
        {
            get { return visible; }
            set
            {
                if (object.Equals(visible, value))
                    return;
                visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Computed visibility that views bind to; only UpdateExpr writes it.
        /// </summary>
        private Visibility bindVisible = Visibility.Visible;
        public Visibility BindVisible
        {
            get { return bindVisible; }
            private set
            {
                if (bindVisible == value)
                    return;
                bindVisible = value;
                RaisePropertyChanged("BindVisible");
            }
        }

        /// <summary>
        /// Defaults to always enabled; UpdateExpr evaluates it into BindEnabled.
        /// </summary>
        private Func<bool> enabled = () => true;
        public Func<bool> Enabled
        {
            get { return enabled; }
            set
            {
                if (object.Equals(enabled, value))
                    return;
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }
        private bool bindEnabled = true;
        public bool BindEnabled
        {
            get { return bindEnabled; }
            private set
            {
                if (bindEnabled == value)
                    return;
                bindEnabled = value;
                RaisePropertyChanged("BindEnabled");
            }
        }

        private MenuCommand command;
        public MenuCommand Command
        {
            get { return command; }
            set
            {
                if (object.Equals(command, value))
                    return;
                command = value;
                RaisePropertyChanged("Command");
            }
        }

        private NavMenu parent;
        /// <summary>
        /// 继承关系中父菜单项
        /// </summary>
        public NavMenu Parent
        {
            get { return parent; }
            internal set
            {
                if (object.Equals(parent, value))
                    return;
                parent = value;
                // MarginLeft is derived from the parent chain, so a new parent notifies it too.
                RaisePropertyChanged("MarginLeft");
                RaisePropertyChanged("Parent");
            }
        }
        /// <summary>
        /// Derived from Items, so the Items setter also notifies it; adding to the existing list in
        /// place raises nothing.
        /// </summary>
        public bool HasItems
        {
            get { return Items.Count > 0;}
        }
        private List<NavMenu> items = new List<NavMenu>();
        /// <summary>
        /// 继承关系中子集
        /// </summary>
        internal List<NavMenu> Items
        {
            get { return items; }
            set
            {
                if (object.Equals(items, value))
                    return;
                items = value;
                RaisePropertyChanged("HasItems");
                RaisePropertyChanged("Items");
            }
        }

        private Visibility _arrowVisible = Visibility.Collapsed;
        public Visibility ArrowVisible
        {
            get { return _arrowVisible; }
            internal set
            {
                if (_arrowVisible == value)
                    return;
                _arrowVisible = value;
                RaisePropertyChanged("ArrowVisible");
            }
        }
        private bool selected;
        /// <summary>
        /// 设置当前菜单项是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return selected; }
            internal set
            {
                if (selected == value)
                    return;
                selected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        private bool expanded;
        public bool Expanded
        {
            get { return expanded; }
            internal set
            {
                if (expanded == value)
                    return;
                expanded = value;
                // ShowErrorCount depends on Expanded, so expanding or collapsing refreshes it.
                RaisePropertyChanged("ShowErrorCount");
                RaisePropertyChanged("Expanded");
            }
        }
        /// <summary>
        /// 该菜单项的左边边距
        /// </summary>
        public double MarginLeft
        {
            get
            {
                // Indents 10 units per level: a root gets 10, its child 20 and a grandchild 30.
                return Parent == null ? 10 : Parent.MarginLeft + 10;
            }
        }

        public bool ShowErrorCount
        {
            // The count badge appears only on a collapsed node with errors, so an expanded node
            // hides its total.
            get { return !Expanded && ErrorCount > 0; }
        }

        /// <summary>
        /// 构造函数，通过/来分隔path在Parent关系中生成
        /// </summary>
        public NavMenu(string path, PageModelBase pagemodel = null, string header = "")
        {
            Path = path;
            // Header defaults to the last path segment; e.g. "Project/Settings" gives "Settings",
            // and a path without '/' is used whole.
            Header = string.IsNullOrEmpty(header) ? path.Split('/').Last() : header;
            PageModel = pagemodel;
        }

        /// <summary>
        /// 更新可见性和是否可用
        /// </summary>
        public void UpdateExpr()
        {
            // A child shows only if its parent is expanded, its own delegate returns true and the
            // parent is visible, because it takes Parent.BindVisible; e.g. under an expanded
            // parent whose own BindVisible is Collapsed, the child stays Collapsed.
            if (Parent != null)
                BindVisible = ((Parent.Expanded) && Visible()) ? Parent.BindVisible : Visibility.Collapsed;
            else
                BindVisible = (Visible()) ? Visibility.Visible : Visibility.Collapsed;
            // Enablement comes only from this node's delegate, not from the parent.
            BindEnabled = Enabled();
        }
        /// <summary>
        /// A hidden node reports zero and skips its children and page; a visible one adds each
        /// child's recursive total plus its page model's count.
        /// </summary>
        public override int SumErrorCount()
        {
            int number = 0;
            if (Visible())
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    number += Items[i].SumErrorCount();
                }
                if (PageModel != null)
                    number += PageModel.SumErrorCount();
            }
            ErrorCount = number;
            // ShowErrorCount is derived from ErrorCount, so it is refreshed after every recount.
            RaisePropertyChanged("ShowErrorCount");
            return ErrorCount;
        }
    }
}
