/*
 * Gives page models a bound-to-UI flag that notifies on change, and requires each subclass to
 * report its error count.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 页面数据 模型 抽象基类
    /// </summary>
    public abstract class PageModelBase : NotifyModel
    {
        #region 公用 是否与界面绑定

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool sy;
        /// <summary>
        /// The setter returns early on an unchanged value, so IsBinded notifications fire only on
        /// real changes.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public virtual bool IsBinded { get => sy; set { if (sy == value) return; sy = value; RaisePropertyChanged(nameof(IsBinded)); } }

        #endregion

        #region 公用 计算错误项数

        /// <summary>
        /// 公用 计算错误项数
        /// </summary>
        public abstract int SumErrorCount();

        #endregion
    }
}
