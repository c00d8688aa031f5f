namespace DALMELIO.Core.Reports2
{
    /// <summary>
    /// PIndex has only a getter here, so the parent index cannot be set through this interface.
    /// </summary>
    public interface IDataSource : IBaseDataSource
    {
        /// <summary>
        /// 设置Name-Value对
        /// </summary>
        void SetValue(string item, string value);

        /// <summary>
        /// 节点下标
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// 父节点下标
        /// </summary>
        int PIndex { get; }

        /// <summary>
        /// 获取Name对应的值
        /// </summary>
        string GetValue(string item);

        /// <summary>
        /// 获取name是否有递归的行
        /// </summary>
        bool CanRecursive(string item);
        /// <summary>
        /// 子节点根据父节点的值动态过滤条件
        /// </summary>
        string PIndexFilter { get; set; }

    }
}
