/*
 * Lazily creates and caches one TItem for each closed generic type.
 */
namespace DALMELIO.Framework
{
    /// <summary> 
    /// 单例模式模板类 
    /// </summary> 
    /// <typeparam name="TItem">要实现单例模式的类</typeparam> 
    public static class Singleton<TItem> where TItem : class, new()
    {
        /// <summary> 
        /// TItem实例缓存 
        /// </summary> 
        private static TItem _Instance;

        /// <summary> 
        /// 如果已经初始化则直接获取当前实例，否则首先创建一个默认的实例。 
        /// </summary> 
        /// <returns></returns> 
        public static TItem GetInstance()
        {
            if (_Instance == null)
                System.Threading.Interlocked.CompareExchange(ref _Instance, new TItem(), null);
            return _Instance;
        }
    }
}
