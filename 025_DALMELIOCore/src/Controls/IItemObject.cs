namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// 一个行的数据的接口
    /// </summary>
    public interface IItemObject
    {
        /// <summary>
        /// 关联的colspan
        /// </summary>
        int GetColSpan(XTableColumn col);

        /// <summary>
        /// 是否可视
        /// </summary>
        bool GetVisible(XTableColumn col);
    }
}
