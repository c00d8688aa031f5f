/*
 * Keeps a flat observable list of rows that forms a two-level tree. A row with an empty PRID is
 * top-level, and a row whose PRID equals another row's RID is that row's child. G7TableRow adds
 * per-row permission flags, which reach XML only when switched off, and exposes NotifyDataRow's id
 * fields as RID and PRID. The extension methods insert and delete rows so that each parent's
 * children stay directly below it. Every insert or delete ends by renumbering 序号 in a finally
 * block, even when it throws.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public abstract class G7TableRow : NotifyDataRow
    {
        [JsonIgnore]
        [XmlAttribute]
        public virtual string RID => this.编号;
        [JsonIgnore]
        [XmlAttribute]
        public virtual string PRID => this.父级编号;

        /// <summary>
        /// 行是否允许删除
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RowDelete = true;

        [XmlAttribute]
        public virtual bool RowDelete
        {
            get { return this._RowDelete; }
            set
            {
                if (this._RowDelete != value)
                {
                    this._RowDelete = value;
                    this.RaisePropertyChanged("RowDeleteSpecified");
                    this.RaisePropertyChanged("RowDelete");
                }
            }
        }

        /// <summary>
        /// This follows the same pattern as the other *Specified flags: each of the four
        /// permissions defaults to true and is emitted only when false.
        /// </summary>
        public bool RowDeleteSpecified
        {
            get { return this.RowDelete == false; }
        }

        /// <summary>
        /// 行是否允许编辑
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RowEdit = true;
        [XmlAttribute]
        public virtual bool RowEdit
        {
            get { return this._RowEdit; }
            set
            {
                if (this._RowEdit != value)
                {
                    this._RowEdit = value;
                    this.RaisePropertyChanged("RowEditSpecified");
                    this.RaisePropertyChanged("RowEdit");
                }
            }
        }

        public bool RowEditSpecified
        {
            get { return this.RowEdit == false; }
        }

        /// <summary>
        /// 允许添加
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RowAdd = true;
        [XmlAttribute]
        public virtual bool RowAdd
        {
            get { return this._RowAdd; }
            set
            {
                if (this._RowAdd != value)
                {
                    this._RowAdd = value;
                    this.RaisePropertyChanged("RowAddSpecified");
                    this.RaisePropertyChanged("RowAdd");
                }
            }
        }

        public bool RowAddSpecified
        {
            get { return this.RowAdd == false; }
        }

        /// <summary>
        /// 允许添加下级
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RowAddChild = true;
        [XmlAttribute]
        public virtual bool RowAddChild
        {
            get { return this._RowAddChild; }
            set
            {
                if (this._RowAddChild != value)
                {
                    this._RowAddChild = value;
                    this.RaisePropertyChanged("RowAddChildSpecified");
                    this.RaisePropertyChanged("RowAddChild");
                }
            }
        }

        public bool RowAddChildSpecified
        {
            get { return this.RowAddChild == false; }
        }
    }

    public static class G7DataRowExtension
    {
        public static void AddRow<T>(this ObservableCollection<T> source, T item, T sel = null) where T : G7TableRow
        {
            try
            {
                // With no selected row, or one not in this list, the new row is simply appended
                // and its 父级编号 is left as given.
                if (sel == null || !source.Contains(sel))
                {
                    source.Add(item);
                    return;
                }
                // 括号中代码可以保证正常的行是上下闭合的
                int index = source.IndexOf(sel) + 1;
                for (int i = index; string.IsNullOrEmpty(sel.PRID) && i < source.Count; i++)
                {
                    if (string.IsNullOrEmpty(source[i].PRID))
                    {
                        break;
                    }
                    index++;
                }
                // A sibling of a child becomes a child of the same parent; a top-level sel leaves
                // item's 父级编号 unchanged.
                if (!string.IsNullOrEmpty(sel.PRID))
                    item.父级编号 = sel.PRID;
                source.Insert(index, item);
            }
            finally
            {
                // This runs after the early return and after exceptions too, so the numbering
                // always reflects the list as it ends up.
                source.UpdateRowNum();
            }
        }
        public static void AddChildRow<T>(this ObservableCollection<T> source, T item, T sel) where T : G7TableRow
        {
            try
            {
                if (sel == null || !source.Contains(sel))
                {
                    source.Add(item);
                    return;
                }
                // 为项目服务添加子级项
                if (!string.IsNullOrEmpty(sel.PRID))
                {
                    throw new G7Exception("子项下不允许再添加子项");
                }
                // 括号中代码可以保证正常的行是上下闭合的
                int index = source.IndexOf(sel) + 1;
                for (int i = index; i < source.Count; i++)
                {
                    if (string.IsNullOrEmpty(source[i].PRID))
                    {
                        break;
                    }
                    index++;
                }

                source.Insert(index, item);
            }
            finally
            {
                source.UpdateRowNum();
            }
        }
        public static void DeleteRow<T>(this ObservableCollection<T> source, T item) where T : G7TableRow
        {
            try
            {
                // Deleting a top-level row also removes its children; deleting a child removes
                // only that row.
                if (string.IsNullOrEmpty(item.PRID))
                {
                    // The loop walks backwards so that RemoveAt never shifts an index still to be
                    // visited.
                    for (int i = source.Count - 1; i >= 0; i--)
                    {
                        if (source[i].PRID == item.RID)
                        {
                            source.RemoveAt(i);
                        }
                    }
                }

                // Remove returns false rather than throwing if item is not in the list.
                source.Remove(item);
            }
            finally
            {
                source.UpdateRowNum();
            }
        }
        /// <summary>
        /// Numbers top-level rows 1, 2, 3… and their children 2.1, 2.2… by matching PRID against
        /// RID, wherever in the list the children sit. The prefix reaches child numbers through the
        /// parent's 序号. The inner scan makes this quadratic in the row count.
        /// </summary>
        static void UpdateRowNum<T>(this ObservableCollection<T> source, string prefix = "") where T : G7TableRow
        {
            int index = 0;
            foreach (var item in source)
            {
                if (string.IsNullOrEmpty(item.PRID))
                {
                    item.序号 = $"{prefix}{++index}";
                    // The counter resets per parent, so child numbers restart at 1 under each
                    // top-level row. Children whose PRID matches no top-level row are never
                    // reached and keep their previous 序号.
                    var childindex = 0;
                    foreach (var child in source)
                    {
                        if (child.PRID == item.RID)
                        {
                            child.序号 = $"{item.序号}.{++childindex}";
                        }
                    }
                }
            }
        }

        public static int CountRepeatNotNull<T>(this ObservableCollection<T> source, Func<T, string> selector) where T : NotifyDataRow
        {
            // This counts repeated keys, not rows. Keys a, a, b, c, c, c, empty, empty give 2:
            // empty or null keys are excluded, and each duplicated key counts once.
            return source.GroupBy(selector).Where(g => g.Count() > 1 && !string.IsNullOrEmpty(g.Key)).Count();
        }
    }
}
