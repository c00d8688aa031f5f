namespace DALMELIO.Core.Util
{
    /// <summary>One shared instance of TItem, made on first use.</summary>
    public static class Singleton<TItem> where TItem : class, new()
    {
        private static TItem _Instance;

        public static TItem GetInstance()
        {
            if (_Instance == null)
                System.Threading.Interlocked.CompareExchange(ref _Instance, new TItem(), null);
            return _Instance;
        }
    }
}
