namespace DALMELIO.Core.Controls
{
    /// <summary>
    /// Values follow declaration order, so None is 2 and Vertical is 3. Inserting a member shifts
    /// stored values.
    /// </summary>
    public enum XTableGridLinesVisibility { 
        /// <summary>
        /// 全部
        /// </summary>
        All,
        /// <summary>
        /// 水平
        /// </summary>
        Horizontal,
        /// <summary>
        /// 没有
        /// </summary>
        None,
        /// <summary>
        /// 垂直
        /// </summary>
        Vertical
    }
}
