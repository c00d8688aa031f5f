namespace DALMELIO.Core.Reports2
{
    public interface IStyle
    {
        /// <summary>
        /// 样式的名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 样式的属性名
        /// </summary>
        string Property { get; set; }

        /// <summary>
        /// 样式的值
        /// </summary>
        string Value { get; set; }
    }
}
