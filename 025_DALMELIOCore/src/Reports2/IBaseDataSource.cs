/*
 * Common base of report data sources: a parameter list plus a link to the parent source.
 */
namespace DALMELIO.Core.Reports2
{
    using System.Collections.Generic;
    public interface IBaseDataSource
    {
        /// <summary>
        /// 参数列表
        /// </summary>
        List<IParameter> Parameters { get; set; }
        /// <summary>
        /// 父节点
        /// </summary>
        IBaseDataSource Parent { get; set; }
    }
}
