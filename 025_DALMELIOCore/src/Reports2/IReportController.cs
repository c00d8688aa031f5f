namespace DALMELIO.Core.Reports2
{

    
    public interface IReportController
    {
        /// <summary>
        /// 使用模板生成PDF
        /// </summary>
        /// <param name="report">报表</param>
        /// <param name="outputPdf">输出PDF路径</param>
        bool CreatePDF(IReport report, string outputPdf);
    }
}
