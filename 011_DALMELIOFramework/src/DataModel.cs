/*
 * Provides the base for project data models. Every model shares static DataChanged and
 * PropertyChanged events and has status flags whose changes refresh the workbench through
 * ServiceManager. Each model also carries its own cache dictionary. Any caller publishes changes
 * through RaiseDataChanged, which RaiseFileChanged also uses. The generic DataModel<T> hands out
 * one global instance held by GCache and creates it lazily on first access through Current or
 * GetInstance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 工程数据 抽象基类
    /// </summary>
    public abstract class DataModel
    {
        #region 公用 委托事件

        /// <summary>
        /// 委托：数据更新 引发事件
        /// </summary>
        public static event DataChangedEventHandler DataChanged;

        /// <summary>
        /// 事件：属性更新
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 公用 数据更新 引发事件
        /// </summary>
        /// <param name="e"></param>
        public static void RaiseDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged fires only when the args are non-null, but DataChanged fires on
            // every call, so passing null notifies only DataChanged listeners.
            if (e != null)
                PropertyChanged?.Invoke(sender, e);

            DataChanged?.Invoke(sender);
        }
        #endregion

        #region 状态信息

        /// <summary>
        /// 数据模型 初始次数
        /// </summary>
        [JsonIgnore]
        public virtual int InitedTimes { get; set; }

        /// <summary>
        /// 第一次初始
        /// </summary>
        [JsonIgnore]
        public virtual bool IsFirstInit => InitedTimes == 1;

        bool _是否已转换 = false;
        /// <summary>
        /// 是否已转换
        /// </summary>
        [JsonIgnore]
        public virtual bool 是否已转换
        {
            get { return _是否已转换; }

            set
            {
                // Only a real change runs the setter body, so assigning the same value again
                // doesn't refresh the workbench.
                if (_是否已转换 != value)
                {
                    _是否已转换 = value;

                    // Clearing the flag forces 是否已生成 to false, since false && anything is false.
                    // Setting it true keeps 是否已生成 as it was. That inner assignment may refresh the
                    // workbench itself, so clearing both flags can cause two refreshes.
                    是否已生成 = value && 是否已生成;   //如果未转换，则未生成
                    ServiceManager.UpdateWorkBench();
                }
            }
        }

        bool _是否已生成 = false;
        /// <summary>
        /// 是否已生成
        /// </summary>
        [JsonIgnore]
        public virtual bool 是否已生成
        {
            get { return _是否已生成; }
            set
            {
                if (_是否已生成 != value)
                {
                    _是否已生成 = value;

                    ServiceManager.UpdateWorkBench();
                }
            }
        }

        /// <summary>
        /// 明细答疑次数
        /// </summary>
        [JsonIgnore]
        public virtual int 答疑次数 { get; set; }

        /// <summary>
        /// 最后一次标书生成位置
        /// </summary>
        [JsonIgnore]
        public virtual string 最后一次标书位置 { get; set; }

        #endregion

        #region 缓存数据表

        /// <summary>
        /// 全局 缓存数据表
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Dictionary<string, object>> KVDB { get; set; } = new Dictionary<string, Dictionary<string, object>>();

        #endregion

        #region 公用 引发事件

        /// <summary>
        /// 公用 文件变更
        /// </summary>
        public virtual void RaiseFileChanged()
        {
            // Passes the method name as the property name, so PropertyChanged listeners can tell a
            // file change apart from other changes; DataChanged fires as well.
            RaiseDataChanged(this, new PropertyChangedEventArgs(nameof(RaiseFileChanged)));
        }
        #endregion
    }

    /// <summary>
    /// 工程数据 模型
    /// </summary>
    public class DataModel<T> : DataModel
        where T : DataModel, new()
    {
        #region 公用 当前实例

        /// <summary>
        /// 公用 当前实例（偷懒用的）
        /// </summary>
        public static T Current => GetInstance();
        #endregion

        #region 公用 获取全局实例

        /// <summary>
        /// 公用 获取全局实例
        /// </summary>
        public static T GetInstance()
        {
            // The first call initialises the cache with T and later calls reuse GCache.Current.
            // The as-cast returns null if the cached object is not a T.
            if (GCache.Current == null) GCache.Init<T>();
            return GCache.Current as T;
        }
        #endregion
    }
}
