/*
 * Abstract base for data models with one static change event shared by every instance, three state
 * flags that JSON serialization skips, and saving plus file-change raising left to subclasses.
 */
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    public abstract class DataModelBase
    {
        /// <summary>
        /// Static, so a handler hears changes from every model; the sender argument is the only way
        /// to tell them apart.
        /// </summary>
        public static event DataChangedEventHandler DataChanged;

        public static void RaiseDataChanged(object sender)
        {
            DataChanged?.Invoke(sender);
        }

        [JsonIgnore]
        public virtual bool 是否已转换 { get; set; } = false;
        /// <summary>
        /// 是否已经加盖了签名。
        /// </summary>
        [JsonIgnore]
        public virtual bool 是否已签章 { get; set; } = false;
        /// <summary>
        /// 是否已经生成。
        /// </summary>
        [JsonIgnore]
        public virtual bool 是否已生成 { get; set; } = false;

        public abstract bool Save();
        public abstract bool Save(string filepath);
        public abstract void RaiseFileChanged();
    }
}
