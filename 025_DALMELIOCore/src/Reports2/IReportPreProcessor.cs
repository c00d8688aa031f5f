using System.Collections.Generic;

namespace DALMELIO.Core.Reports2
{
    /// <summary>
    /// 数据源预处理
    /// </summary>
    public interface IReportPreProcessor
    {
        /// <summary>
        /// 数据源预处理
        /// </summary>
        /// <param name="templatePath">模板文件所在的目录</param>
        /// <param name="conn">数据库链接字符串</param>
        /// <param name="parameters">相关计算参数</param>
        /// <param name="connType">数据库链接类型</param>
        /// <returns>返回报表对象</returns>
        IReport PreProcess(string templatePath, string conn, List<IParameter> parameters, string connType);
    }
}
