/*
 * Base for list rows that raise property-change notifications, holding a display number, an id and
 * a parent id. Each setter raises its change only when the new string differs by ordinal
 * comparison, so assigning the same value is silent. G7TableRow reads the id and parent id as RID
 * and PRID to build its two-level ordering.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public abstract class NotifyDataRow : NotifyModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _xuhao;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _id = GuidHelper.GetGuid();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pid;

        /// <summary>
        /// 序号
        /// </summary>
        public virtual string 序号
        {
            // UpdateRowNum in G7DataRowExtension sets this to values such as "1" or "2.1". Of the
            // three strings here it is the only one not hidden from JSON.
            get => this._xuhao;
            set
            {
                if (!StringComparer.Ordinal.Equals(this._xuhao, value))
                {
                    this._xuhao = value;
                    this.RaisePropertyChanged("序号");
                }
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        [JsonIgnore]
        public virtual string 编号
        {
            get => this._id;
            set
            {
                if (!StringComparer.Ordinal.Equals(this._id, value))
                {
                    this._id = value;
                    this.RaisePropertyChanged("编号");
                }
            }
        }

        /// <summary>
        /// 父级
        /// </summary>
        [JsonIgnore]
        public virtual string 父级编号
        {
            // A null or empty parent id marks a top-level row; a child holds its parent's 编号 here.
            get => this._pid;
            set
            {
                if (!StringComparer.Ordinal.Equals(this._pid, value))
                {
                    this._pid = value;
                    this.RaisePropertyChanged("父级编号");
                }
            }
        }
    }
}
