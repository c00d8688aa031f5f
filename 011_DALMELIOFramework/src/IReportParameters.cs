using System.Collections.Generic;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 报表参数接口
    /// </summary>
    public interface IReportParameters
    {
        /// <summary>
        /// 获取报表模板的参数
        /// </summary>
        /// <returns></returns>
        List<IParameter> GetParameters(string reportTemplatePath);
       
    }
}
