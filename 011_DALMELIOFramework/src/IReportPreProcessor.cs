/*
 * Builds an IReport from a template path, connection string and type, and named parameters.
 */
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 报表预处理接口
    /// </summary>
    public interface IReportPreProcessor
    {
        IReport PreProcess(string templatePath, string conn, Dictionary<string, string> parameters, string connType);
    }
}
