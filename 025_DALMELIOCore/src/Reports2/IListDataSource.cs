namespace DALMELIO.Core.Reports2
{
    public interface IListDataSource : IBaseDataSource
    {
        /// <summary>
        /// 列表中数据的数量
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 根据下标获取IDataSource对象
        /// </summary>
        IDataSource this[int index] { get; set; }

    }
}
